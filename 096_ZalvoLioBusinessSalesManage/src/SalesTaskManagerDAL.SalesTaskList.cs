/*
 * Builds and runs the database calls behind listing, adding and editing sales tasks.
 * SelectSalesTaskList turns the filter's advanced conditions into two SQL fragment strings. One
 * holds task-column tests and a commodity subquery; the other holds dynamic-field tests. It passes
 * both with the filter's plain values to spCRM_SalesTaskList2 and returns the first result table,
 * with QuoteColumnName and ToComparisonOperator helping it build the fragments. The two insert
 * methods copy entity properties into stored procedure parameters and write the generated key back
 * onto the entity. Each public method handles errors the same way: CrmCustomException passes
 * through, and any other exception is logged and rethrown as ProgramException carrying its
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.IO;

namespace ZalvoLio.Business.SalesManage
{
    public partial class SalesTaskManagerDAL : CrmDalBase
    {
        #region SelectSalesTaskList
        public DataTable SelectSalesTaskList(string usertypeid, SalesTaskFilter filter, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            try
            {
                // sw gathers lines of the form " AND a.<column> <test>" plus the optional
                // commodity subquery and goes to chvCustormCondition. commodityConditionSW gathers
                // the conditions marked IsDynamic and goes to DynamicFields. Every entry begins
                // with AND, so several entries chain together and an empty writer yields an empty
                // string.
                StringWriter sw = new StringWriter();
                StringWriter commodityConditionSW = new StringWriter();
                // Normalises a null or blank keyword to an empty string on the filter itself; the
                // parameter binding below repeats the blank check, so the value sent is empty in
                // that case either way.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = string.Empty;
                }

                // Records whether szCommodityCondition already holds a fragment. The first
                // fragment sits straight after the subquery's WHERE and must not start with AND,
                // while later ones must.
                bool isHaveCommodity = false;
                string szCommodityCondition = string.Empty;
                // A null AdvancedConditionList skips all advanced filtering, leaving both writers
                // empty and no commodity subquery.
                if (filter.AdvancedConditionList != null)
                {
                    foreach (AdvancedQueryConditionInfo conditionInfo in filter.AdvancedConditionList)
                    {
                        // Conditions lacking a field name or an operator are ignored without
                        // error.
                        if (!string.IsNullOrWhiteSpace(conditionInfo.FieldName) && !string.IsNullOrWhiteSpace(conditionInfo.Condition))
                        {
                            // A condition is kept if either bound is filled, so a between with
                            // only MaxValue still counts. For the other operators, a blank Value
                            // with a filled MaxValue still reaches the builder and produces a test
                            // against an empty quoted string.
                            if (!string.IsNullOrWhiteSpace(conditionInfo.Value) || !string.IsNullOrWhiteSpace(conditionInfo.MaxValue))
                            {
                                string valueInSQL = string.Empty;
                                // Value is trimmed and null becomes empty, and the result is
                                // written back to the condition object; MaxValue is left
                                // untrimmed.
                                conditionInfo.Value = (conditionInfo.Value ?? string.Empty).Trim();
                                // The four keyword operators are matched case-insensitively
                                // through ToLower. Anything else falls to the final branch, where
                                // ToComparisonOperator matches the trimmed text exactly.
                                if (conditionInfo.Condition.ToLower() == "in")
                                {
                                    // Each comma-separated piece goes through ReplaceSqlInjectChar
                                    // and is wrapped in single quotes, so Value "A,B" gives IN
                                    // ('A','B'). The pieces are not trimmed after Split.
                                    List<string> valueList = conditionInfo.Value.Split(',').Select(str => "'" + str.ReplaceSqlInjectChar() + "'").ToList();
                                    valueInSQL = string.Format("IN ({0})", string.Join(",", valueList));
                                }
                                else if (conditionInfo.Condition.ToLower() == "notin")
                                {
                                    // Same list building as the in branch, negated: Value "A,B"
                                    // gives NOT IN ('A','B').
                                    valueInSQL = string.Format("NOT IN ({0})", string.Join(",", conditionInfo.Value.Split(',').Select(str => "'" + str.ReplaceSqlInjectChar() + "'").ToList()));
                                }
                                else if (conditionInfo.Condition.ToLower() == "like")
                                {
                                    // string.Join over a single string returns it unchanged, so
                                    // the result is the processed value between percent wildcards:
                                    // "abc" gives LIKE '%abc%', a substring match.
                                    valueInSQL = string.Format("LIKE '%{0}%'", string.Join(",", conditionInfo.Value.ReplaceSqlInjectChar()));
                                }
                                else if (conditionInfo.Condition.ToLower() == "between")
                                {
                                    // Between on numbers is chosen by which bounds are filled:
                                    // both give BETWEEN, only the lower gives >=, and only the
                                    // upper gives <=. For a data type that is neither Number nor
                                    // Date, valueInSQL stays empty.
                                    if (conditionInfo.DataType == FieldAbstractDataType.Number)
                                    {
                                        if (!string.IsNullOrWhiteSpace(conditionInfo.Value) && !string.IsNullOrWhiteSpace(conditionInfo.MaxValue))
                                        {
                                            conditionInfo.MaxValue = Math.Ceiling(Convert.ToDouble(conditionInfo.MaxValue)).ToString();
                                            valueInSQL = string.Format("  BETWEEN '{0}' AND {1}", conditionInfo.Value.ReplaceSqlInjectChar(), conditionInfo.MaxValue);
                                        }
                                        else if (!string.IsNullOrWhiteSpace(conditionInfo.Value) && string.IsNullOrWhiteSpace(conditionInfo.MaxValue))
                                        {
                                            // With only a lower bound, the test is open-ended:
                                            // Value "5" gives >= '5'.
                                            valueInSQL = string.Format("  >= '{0}'", conditionInfo.Value.ReplaceSqlInjectChar());
                                        }
                                        else if (string.IsNullOrWhiteSpace(conditionInfo.Value) && !string.IsNullOrWhiteSpace(conditionInfo.MaxValue))
                                        {
                                            // With only an upper bound, MaxValue goes into the <=
                                            // test as given, without the rounding applied in the
                                            // two-bound case.
                                            valueInSQL = string.Format("  <= '{0}'", conditionInfo.MaxValue.ReplaceSqlInjectChar());
                                        }
                                    }
                                    else if (conditionInfo.DataType == FieldAbstractDataType.Date)
                                    {
                                        // Date bounds are parsed with Convert.ToDateTime and
                                        // reformatted through ToLateNight and ToCommonFormat. The
                                        // SQL text therefore comes from formatted DateTime values
                                        // rather than the raw input, and these values are not
                                        // passed through ReplaceSqlInjectChar. Unparsable text
                                        // throws FormatException.
                                        if (!string.IsNullOrWhiteSpace(conditionInfo.Value))
                                        {
                                            // The lower bound is moved back one whole day before
                                            // ToLateNight is applied, and the converted string
                                            // replaces the condition's Value.
                                            conditionInfo.Value = Convert.ToDateTime(conditionInfo.Value).AddDays(-1).ToLateNight().ToCommonFormat();
                                        }
                                        if (!string.IsNullOrWhiteSpace(conditionInfo.MaxValue))
                                        {
                                            // The upper bound keeps its own day and only goes
                                            // through ToLateNight and ToCommonFormat before
                                            // replacing MaxValue.
                                            conditionInfo.MaxValue = Convert.ToDateTime(conditionInfo.MaxValue).ToLateNight().ToCommonFormat();
                                        }

                                        // Same choice as for numbers: both dates give BETWEEN with
                                        // both values quoted, and a single date gives an
                                        // open-ended >= or <= test.
                                        if (!string.IsNullOrWhiteSpace(conditionInfo.Value) && !string.IsNullOrWhiteSpace(conditionInfo.MaxValue))
                                        {

                                            valueInSQL = string.Format(" BETWEEN '{0}' AND '{1}'", conditionInfo.Value, conditionInfo.MaxValue);
                                        }
                                        else if (!string.IsNullOrWhiteSpace(conditionInfo.Value) && string.IsNullOrWhiteSpace(conditionInfo.MaxValue))
                                        {
                                            valueInSQL = string.Format("  >= '{0}'", conditionInfo.Value);
                                        }
                                        else if (string.IsNullOrWhiteSpace(conditionInfo.Value) && !string.IsNullOrWhiteSpace(conditionInfo.MaxValue))
                                        {
                                            valueInSQL = string.Format("  <= '{0}'", conditionInfo.MaxValue);
                                        }
                                    }
                                }
                                else
                                {
                                    // Remaining operators pass through ToComparisonOperator, which
                                    // accepts only =, <>, !=, >, <, >= and <= and throws
                                    // ArgumentException otherwise. For example, Condition ">="
                                    // with Value "5" gives ">= '5' ".
                                    valueInSQL = string.Format("{0} '{1}' ", ToComparisonOperator(conditionInfo.Condition), conditionInfo.Value.ReplaceSqlInjectChar());
                                }
                                // Conditions not marked IsDynamic are routed by field name.
                                // IsDynamic ones skip that mapping and go to the dynamic writer
                                // with a bracket-quoted column on alias a.
                                if (!conditionInfo.IsDynamic)
                                {
                                    // Field names are matched in lower case. stylename and
                                    // classification1name map to the task's Style and
                                    // Classification1 columns. Each commodity_ name maps to a
                                    // column of the line (aa), the commodity (bb) or its
                                    // classification (cc) in the subquery built after the loop.
                                    // Any other name is treated as a column of a.
                                    switch (conditionInfo.FieldName.ToLower())
                                    {
                                        case "stylename":
                                            // The tested column is Style itself, so the value is
                                            // compared with whatever Style holds on the task row.
                                            sw.WriteLine(string.Format(" AND a.Style {0}", valueInSQL));
                                            break;
                                        case "classification1name":
                                            // Likewise, classification1name tests the task's
                                            // Classification1 column directly.
                                            sw.WriteLine(string.Format(" AND a.Classification1 {0}", valueInSQL));
                                            break;
                                        case "commodity_serialnumber":
                                            // The first commodity fragment has no leading AND. For
                                            // example, a serial-number "=" condition followed by a
                                            // qty ">" condition gives " bb.SerialNumber = 'X'  AND
                                            // aa.Qty > '2' ". Every commodity case below follows
                                            // this same pattern.
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND bb.SerialNumber {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" bb.SerialNumber {0}", valueInSQL);
                                            }
                                            // Set after appending, so the next commodity condition
                                            // is joined with AND.
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_name":
                                            if (isHaveCommodity)
                                            {
                                                // bb columns come from CRM_Commodity, joined in the
                                                // subquery on the line's CommodityTypeID.
                                                szCommodityCondition += string.Format(" AND bb.Name {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" bb.Name {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_qty":
                                            if (isHaveCommodity)
                                            {
                                                // aa columns are values stored on each
                                                // CRM_SalesCoCommodity line, so quantity, price and
                                                // sum tests apply line by line, not to task totals.
                                                szCommodityCondition += string.Format(" AND aa.Qty {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Qty {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_price":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Price {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Price {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_sum":
                                            if (isHaveCommodity)
                                            {
                                                // Sum is bracketed because SUM is a built-in
                                                // function name in T-SQL.
                                                szCommodityCondition += string.Format(" AND aa.[Sum] {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.[Sum] {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_field1":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND bb.Field1 {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" bb.Field1 {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_classification1":
                                            if (isHaveCommodity)
                                            {
                                                // cc.Name comes from the LEFT JOIN on the
                                                // commodity's Classification1. It is NULL for
                                                // commodities without a classification, and such
                                                // rows satisfy none of these comparisons.
                                                szCommodityCondition += string.Format(" AND cc.Name {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" cc.Name {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_unit":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND bb.Unit {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" bb.Unit {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_note":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Note {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Note {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_discountprice":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.DiscountPrice {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.DiscountPrice {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_discount":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Discount {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Discount {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_discountsum":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.DiscountSum {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.DiscountSum {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_taxrate":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.TaxRate {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.TaxRate {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_taxprice":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.TaxPrice {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.TaxPrice {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_taxsum":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.TaxSum {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.TaxSum {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_tax":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Tax {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Tax {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_num1":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Num1 {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Num1 {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_num2":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Num2 {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Num2 {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_num3":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Num3 {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Num3 {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        // Line date fields use the same valueInSQL as any other
                                        // field, so a between on them takes the date handling only
                                        // when the condition's DataType is Date.
                                        case "commodity_date1":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Date1 {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Date1 {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_date2":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Date2 {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Date2 {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_text1":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Text1 {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Text1 {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_text2":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Text2 {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Text2 {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_text3":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Text3 {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Text3 {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_text4":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Text4 {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Text4 {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        case "commodity_text5":
                                            if (isHaveCommodity)
                                            {
                                                szCommodityCondition += string.Format(" AND aa.Text5 {0}", valueInSQL);
                                            }
                                            else
                                            {
                                                szCommodityCondition += string.Format(" aa.Text5 {0}", valueInSQL);
                                            }
                                            isHaveCommodity = true;
                                            break;
                                        default:
                                            // Unlisted names are bracket-quoted by QuoteColumnName
                                            // and tested on alias a; for example, "Field1" with
                                            // "=" and "x" gives " AND a.[Field1] = 'x' ".
                                            sw.WriteLine(string.Format(" AND a.{0} {1}", QuoteColumnName(conditionInfo.FieldName), valueInSQL));
                                            break;
                                    }
                                }
                                else
                                {
                                    // Dynamic conditions get the same a. prefix and quoting but go
                                    // to the separate DynamicFields parameter instead of
                                    // chvCustormCondition.
                                    commodityConditionSW.WriteLine(string.Format(" AND a.{0} {1}", QuoteColumnName(conditionInfo.FieldName), valueInSQL));
                                }
                            }
                        }
                    }

                    // The commodity subquery is added once, after all conditions, and only if at
                    // least one commodity condition exists. It keeps tasks whose typeid matches a
                    // line's CoSalesTypeID where every commodity test holds on the same joined
                    // row, so two tests met by different lines of one task do not match.
                    if (isHaveCommodity)
                    {
                        sw.WriteLine(string.Format(@" AND a.typeid in ( SELECT aa.CoSalesTypeID FROM CRM_SalesCoCommodity aa INNER JOIN dbo.CRM_Commodity bb ON aa.CommodityTypeID = bb.TypeID 
                                                                    LEFT JOIN dbo.CRM_CommodityClassification1 cc ON bb.Classification1 = cc.ID  WHERE {0} ) ", szCommodityCondition));
                    }
                }

                // The stored procedure does the actual filtering and paging; this method only
                // supplies values. The using block disposes the command after the data set is
                // filled.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskList2"))
                {

                    DbInstance.AddInParameter(cmd, "dtmStartDate", DbType.String, filter.DtmStartDate);
                    DbInstance.AddInParameter(cmd, "dtmEndDate", DbType.String, filter.DtmEndDate);
                    DbInstance.AddInParameter(cmd, "dtmStageBegin", DbType.String, filter.DtmStageBegin);
                    DbInstance.AddInParameter(cmd, "dtmStageEnd", DbType.String, filter.DtmStageEnd);
                    // Keywords go through ReplaceSqlInjectChar before binding; the blank check
                    // mirrors the normalisation at the top.
                    DbInstance.AddInParameter(cmd, "chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "chvStyle", DbType.String, filter.ChvStyle);
                    DbInstance.AddInParameter(cmd, "intClassification1", DbType.Int32, filter.IntClassification1);
                    DbInstance.AddInParameter(cmd, "chvCommodityTypeID", DbType.String, filter.ChvCommodityTypeID);
                    DbInstance.AddInParameter(cmd, "chvCreatorName", DbType.String, filter.ChvCreatorName);
                    DbInstance.AddInParameter(cmd, "chvExcutorName", DbType.String, filter.ChvExcutorName);
                    DbInstance.AddInParameter(cmd, "chvAssistorName", DbType.String, filter.ChvAssistorName);
                    DbInstance.AddInParameter(cmd, "chvDepartment", DbType.String, filter.ChvDepartment);
                    // The employee type ID comes from the caller's usertypeid argument, not from
                    // the filter.
                    DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "IntStartBonus", DbType.Int32, filter.IntStartBonus);
                    DbInstance.AddInParameter(cmd, "IntEndBonus", DbType.String, filter.IntEndBonus);
                    DbInstance.AddInParameter(cmd, "szInterunitTypeID", DbType.String, filter.SzInterunitTypeID);
                    DbInstance.AddInParameter(cmd, "szLinkManTypeID", DbType.String, filter.SzLinkManTypeID);
                    DbInstance.AddInParameter(cmd, "chvSortField", DbType.String, filter.ChvSortField);
                    DbInstance.AddInParameter(cmd, "intInterunitClassification1", DbType.Int32, filter.IntInterunitClassification1);
                    DbInstance.AddInParameter(cmd, "intInterunitClassification2", DbType.Int32, filter.IntInterunitClassification2);
                    DbInstance.AddInParameter(cmd, "intInterunitClassification3", DbType.Int32, filter.IntInterunitClassification3);
                    DbInstance.AddInParameter(cmd, "intInterunitClassification4", DbType.Int32, filter.IntInterunitClassification4);
                    DbInstance.AddInParameter(cmd, "InterunitExpField1", DbType.String, filter.InterunitExpField1);
                    DbInstance.AddInParameter(cmd, "InterunitExpField2", DbType.String, filter.InterunitExpField2);
                    DbInstance.AddInParameter(cmd, "InterunitExpField3", DbType.String, filter.InterunitExpField3);
                    DbInstance.AddInParameter(cmd, "ProductStyle", DbType.String, filter.ProductStyle);
                    DbInstance.AddInParameter(cmd, "InterunitStyle", DbType.String, filter.InterunitStyle);
                    DbInstance.AddInParameter(cmd, "ExceedStateType", DbType.Int32, filter.ExceedStateType);
                    DbInstance.AddInParameter(cmd, "successTask", DbType.Int32, filter.SuccessSaleTask);
                    // Both writer texts are passed whole. Each entry ends with the writer's
                    // newline, which SQL treats as whitespace between clauses.
                    DbInstance.AddInParameter(cmd, "chvCustormCondition", DbType.String, sw.ToString());
                    DbInstance.AddInParameter(cmd, "DynamicFields", DbType.String, commodityConditionSW.ToString());
                    // A null CheckStateType is sent as an empty string; otherwise
                    // CheckStateTypeDBMap.ToDBString supplies its database form.
                    DbInstance.AddInParameter(cmd, "CheckStateType", DbType.String, filter.CheckStateType.HasValue? CheckStateTypeDBMap.ToDBString(filter.CheckStateType.Value):string.Empty);
                    // Paging values are passed unchanged, with pageIndex going to the parameter
                    // named chvPageNo.
                    DbInstance.AddInParameter(cmd, "chvPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "intPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "returnAll", DbType.Int32, returnAll);
                    // The bool isTotal is bound with DbType.Int32.
                    DbInstance.AddInParameter(cmd, "isTotal", DbType.Int32, isTotal);
                    DbInstance.AddInParameter(cmd, "isMobile", DbType.Int32, filter.isMobile);
                    DbInstance.AddInParameter(cmd, "isWeiXinMessageTo", DbType.Int32, filter.isWeiXinMessageTo);
                    DbInstance.AddInParameter(cmd, "isAttention", DbType.Int32, filter.isAttention);
                    
                    // Only the first table of the result is returned, and any further tables are
                    // dropped. If the procedure returns no result set, Tables[0] throws, and the
                    // general catch turns that into ProgramException.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown with a bare throw, so its type and stack trace
                // reach the caller unchanged and it is not logged here.
                throw;
            }
            catch (DbException sqlEx)
            {
                // Database errors are logged with the full exception text under the
                // DATA_ACCESS_ERROR label. The ProgramException thrown next carries only the
                // message, so the stack trace survives only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception e) //未知异常 
            {
                // Catches everything else, including FormatException from the number and date
                // conversions and ArgumentException from ToComparisonOperator, and logs it under
                // UNKNOWN_ERROR.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Produces a bracketed SQL Server identifier. It trims the name, strips one enclosing pair
        /// of brackets if present, doubles each remaining "]" and wraps the result. "Field1" and
        /// "[Field1]" both give "[Field1]", and "a]b" gives "[a]]b]". The length check keeps a lone
        /// "[" from being stripped; it becomes "[[]", and a lone "]" becomes "[]]]". A null name
        /// throws NullReferenceException.
        /// </summary>
        private static string QuoteColumnName(string fieldName)
        {
            string name = fieldName.Trim();
            if (name.Length > 1 && name.StartsWith("[") && name.EndsWith("]"))
            {
                name = name.Substring(1, name.Length - 2);
            }
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Allow-list of plain comparison operators for the builder's last branch. The text is
        /// trimmed and matched exactly, so " &gt;= " is accepted and returned as "&gt;=". Both
        /// "&lt;&gt;" and "!=" come back unchanged. Any other text, such as a word operator the
        /// builder does not handle, throws ArgumentException.
        /// </summary>
        private static string ToComparisonOperator(string condition)
        {
            string op = condition.Trim();
            switch (op)
            {
                case "=":
                case "<>":
                case "!=":
                case ">":
                case "<":
                case ">=":
                case "<=":
                    return op;
                default:
                    throw new ArgumentException("Unsupported condition: " + op);
            }
        }
        #endregion


        #region 销售进程
        /// <summary>
        /// 增加销售进程记录
        /// </summary>
        /// <param name="salesTask">销售进程实体</param>
        public void InsertSalesTask(SalesTaskInfo salesTask, out string typeId)
        {
            try
            {
                // Assigned first so the out parameter has a value on every normal return; it stays
                // empty unless the procedure reports success below.
                typeId = string.Empty;

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@chvInterunitTypeID", DbType.String, salesTask.InterunitTypeID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, salesTask.Subject);
                    DbInstance.AddInParameter(cmd, "@numSum", DbType.Decimal, salesTask.Sum);
                    DbInstance.AddInParameter(cmd, "@numLastMoney", DbType.Decimal, salesTask.LastMoney);
                    DbInstance.AddInParameter(cmd, "@intStatusID", DbType.Int32, salesTask.StatusID);

                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, salesTask.Description);
                    DbInstance.AddInParameter(cmd, "@chvField1", DbType.String, salesTask.Field1);
                    DbInstance.AddInParameter(cmd, "@chvField2", DbType.String, salesTask.Field2);
                    DbInstance.AddInParameter(cmd, "@chvField3", DbType.String, salesTask.Field3);
                    DbInstance.AddInParameter(cmd, "@chvField4", DbType.String, salesTask.Field4);
                    DbInstance.AddInParameter(cmd, "@chvField5", DbType.String, salesTask.Field5);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, salesTask.Department);
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", DbType.Int32, salesTask.DepartmentRange);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, salesTask.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvExcutorTypeID", DbType.String, salesTask.ExcutorTypeID);
                    // Blank assistor IDs, whether null or whitespace, are sent as empty strings.
                    DbInstance.AddInParameter(cmd, "@chvAssistor1TypeID", DbType.String, string.IsNullOrWhiteSpace(salesTask.Assistor1TypeID) ? "" : salesTask.Assistor1TypeID);
                    DbInstance.AddInParameter(cmd, "@chvAssistor2TypeID", DbType.String, string.IsNullOrWhiteSpace(salesTask.Assistor2TypeID) ? "" : salesTask.Assistor2TypeID);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, salesTask.Classification1);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, salesTask.Style);
                    // Both dates are bound as DbType.DateTime straight from the entity.
                    DbInstance.AddInParameter(cmd, "@dCompleteDate", DbType.DateTime, salesTask.CompleteDate);
                    DbInstance.AddInParameter(cmd, "@dPlanEndTime", DbType.DateTime, salesTask.PlanEndTime);

                    // Receives the new task's TypeID, sized for up to 30 characters.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    // Captures the procedure's RETURN value, which is compared with "0" below.
                    DbInstance.AddParameter(cmd, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    DbInstance.ExecuteNonQuery(cmd);

                    // Only return code "0" counts as success, and then the new TypeID is written
                    // to both the entity and the out parameter. Any other code returns normally
                    // with typeId empty and the entity's TypeID untouched, so callers must check
                    // the result.
                    if (cmd.Parameters["@return"].Value.ToString() == "0")
                    {
                        salesTask.TypeID = typeId = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                    }
                }
            }
            catch (CrmCustomException)
            {
                // Same pass-through as in SelectSalesTaskList; other exceptions below are logged
                // and wrapped.
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception e) //未知异常 
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 增加销售进程详细情况
        /// </summary>
        /// <param name="detailInfo">销售详细实体</param>
        public void InsertSalesTaskDetail(SalesTaskDetailInfo detailInfo)
        {
            try
            {
                // Inserts one detail row through spCRM_SalesTaskDetailAdd and reads back its
                // generated id.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskDetailAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@intType", DbType.String, detailInfo.Type);
                    DbInstance.AddInParameter(cmd, "@intStatusID", DbType.String, detailInfo.StatusID);
                    DbInstance.AddInParameter(cmd, "@numSum", DbType.String, detailInfo.Sum);
                    DbInstance.AddInParameter(cmd, "@chvSalesTaskTypeID", DbType.String, detailInfo.SalesTaskTypeID);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, detailInfo.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@dtmDate", DbType.String, detailInfo.Date);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, detailInfo.Description);
                    // The procedure reports the new detail row's id through this output parameter.
                    DbInstance.AddOutParameter(cmd, "@id", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(cmd);
                    // The id is cast straight to Int32 and stored on the entity. A DBNull value
                    // would make the cast throw InvalidCastException, which the general catch
                    // turns into ProgramException.
                    detailInfo.ID = (Int32)DbInstance.GetParameterValue(cmd, "@Id");
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions bypass the logging below.
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception e) //未知异常 
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新销售进程
        /// </summary>
        /// <param name="salesTask">销售进程实体</param>
        public void UpdateSalesTask(SalesTaskInfo salesTask)
        {
            try
            {
                // Sends the entity's fields to spCRM_SalesTaskEdit; nothing is read back into the
                // entity.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskEdit"))
                {
                    DbInstance.AddInParameter(cmd, "@intStatusID", DbType.String, salesTask.StatusID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, salesTask.Department);
                    // Both assistor parameters, here and for Assistor2 below, are always sent as
                    // empty strings, whatever the entity holds.
                    DbInstance.AddInParameter(cmd, "@chvAssistor1TypeID", DbType.String, string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvField5", DbType.String, salesTask.Field5);
                    DbInstance.AddInParameter(cmd, "@chvField4", DbType.String, salesTask.Field4);
                    DbInstance.AddInParameter(cmd, "@chvField3", DbType.String, salesTask.Field3);
                    DbInstance.AddInParameter(cmd, "@chvField2", DbType.String, salesTask.Field2);
                    DbInstance.AddInParameter(cmd, "@chvField1", DbType.String, salesTask.Field1);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, salesTask.Description);
                    DbInstance.AddInParameter(cmd, "@dCompleteDate", DbType.DateTime, salesTask.CompleteDate);
                    DbInstance.AddInParameter(cmd, "@chvAssistor2TypeID", DbType.String, string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvExcutorTypeID", DbType.String, salesTask.ExcutorTypeID);
                    DbInstance.AddInParameter(cmd, "@numLastMoney", DbType.Decimal, salesTask.LastMoney);
                    // TypeID selects the task row, and ModifyTypeID is sent alongside it.
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, salesTask.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvModifyTypeID", DbType.String, salesTask.ModifyTypeID);
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", DbType.Int32, salesTask.DepartmentRange);
                    DbInstance.AddInParameter(cmd, "@numSum", DbType.String, salesTask.Sum);
                    DbInstance.AddInParameter(cmd, "@chvInterunitTypeID", DbType.String, salesTask.InterunitTypeID);
                    DbInstance.AddInParameter(cmd, "@dPlanEndTime", DbType.DateTime, salesTask.PlanEndTime);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, salesTask.Subject);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, salesTask.Classification1);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, salesTask.Style);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, salesTask.CreatorTypeID);
                    // The affected-row count is not checked, so an update that matches no row
                    // returns normally.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions reach the caller unchanged and unlogged.
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception e) //未知异常 
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        #endregion

        /// <summary>
        /// Writes SaleTaskState into the Classification1 column of the crm_salestask rows whose
        /// typeId matches, using a parameterised SQL statement rather than a stored procedure. If
        /// no row matches, nothing changes and no error is raised, because the affected-row count
        /// is discarded.
        /// </summary>
        public void UpdateState(string typeId, int SaleTaskState)
        {
            try
            {
                // Both values are bound as parameters, so neither is spliced into the SQL text.
                string SQL = @"update crm_salestask set Classification1=@Classification1 where typeId=@typeId";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQL))
                {
                    // The state integer is stored as the task's Classification1 value.
                    DbInstance.AddInParameter(cmd, "Classification1", DbType.Int32, SaleTaskState);
                    DbInstance.AddInParameter(cmd, "typeId", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // Same error handling as the other methods: custom exceptions pass through, and
                // all others are logged and wrapped in ProgramException.
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception e) //未知异常 
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }

    }
}
