/*
 * Runs joint-analysis queries for contacts, call logs and co-owned tasks, activities, contracts,
 * fees, quotes, schedules and services. Most public methods call a stored procedure named
 * spCRM_..., passing filter fields as typed parameters, and return the first table of the result.
 * DeleteCallLogList and UpdateCallogCoInterunit instead run direct SQL against
 * CRM_InterunitTelLog. SelectHasChangeLogInterunitList and SelectCoSaleTaskAnalyzeData turn
 * free-form user conditions into an " AND a.column condition" text block, checked by the three
 * private static helpers, and pass that block as one string parameter. Every public method uses
 * the same catch chain, and paged methods read their total from an @RowCount output parameter
 * after execution.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 统一分析管理DB访问类
    /// </summary>
    public class InterunitAnalyzeManageDAL : CrmDalBase
    {
        /// <summary>
        /// Allow-list of operator words for a custom condition, matched in lower case by
        /// CheckOperator. "in" is handled before this check in both condition builders, and
        /// SelectCoSaleTaskAnalyzeData also handles "like" and "between" first, so those words need
        /// no entry for those paths. Any other word, such as "between" in
        /// SelectHasChangeLogInterunitList, fails the check and aborts the whole query.
        /// </summary>
        private static readonly string[] ComparisonOperators = { "=", "<>", "!=", ">", ">=", "<", "<=", "like", "not like" };

        /// <summary>
        /// Returns the operator trimmed but with its original casing, so "LIKE" passes the
        /// lower-case comparison and is written into the SQL text as "LIKE". A null or blank
        /// condition becomes an empty string, which is not in the list, so it throws.
        /// </summary>
        private static string CheckOperator(string condition)
        {
            var op = (condition ?? string.Empty).Trim();
            if (!ComparisonOperators.Contains(op.ToLower()))
            {
                // ArgumentException is not a DbException, so the calling method's last catch logs
                // it as an unknown error and rethrows its message inside a ProgramException.
                throw new ArgumentException("Unsupported condition operator: " + op);
            }
            return op;
        }

        /// <summary>
        /// Accepts only a non-empty run of letters, digits and underscores. For example, "Amount_1"
        /// comes back unchanged, while "a.Amount", "x y" and "Name--" throw. char.IsLetterOrDigit
        /// is Unicode-aware, so non-Latin letters also pass. The returned name is placed straight
        /// after the "a." alias in the condition text, so this check is all that stands between the
        /// field name and the SQL.
        /// </summary>
        private static string CheckFieldName(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName) || !fieldName.All(c => char.IsLetterOrDigit(c) || c == '_'))
            {
                throw new ArgumentException("Invalid field name: " + fieldName);
            }
            return fieldName;
        }

        /// <summary>
        /// Parses the text as an invariant-culture decimal and returns it printed again, so what
        /// reaches the SQL is always plain decimal notation, never the caller's own characters.
        /// </summary>
        private static string CheckNumber(string value)
        {
            decimal number;
            // Example: " 1,234.50 " trims to "1,234.50". NumberStyles.Number accepts the thousands
            // separator, a leading or trailing sign and one decimal point. A null value is treated
            // as empty and throws, as does "12abc".
            if (!decimal.TryParse((value ?? string.Empty).Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                throw new ArgumentException("Invalid numeric value: " + value);
            }
            // A decimal keeps its scale, so the example above is returned as "1234.50", with no
            // separators and the trailing zero intact.
            return number.ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// 查询联合分析结构
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="AnalyzeFieldName">分析字段</param>
        /// <returns>联合结果集</returns>
        public DataTable SelectConstituentData(InterunitSearchFilter filter, string AnalyzeFieldName)
        {
            // Sends the filter's style, template, creation date range, department and creator,
            // together with the requested analysis field, to spCRM_InterunitComposeReport2. There
            // is no paging and no output count.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitComposeReport2"))
                {
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(cmd, "@chvTemplet", DbType.String, filter.TempletId);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeId", DbType.String, filter.CreatorTypeID);
                    // The employee parameter here always comes from the signed-in user, not from
                    // the filter.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@AnalyzeFieldName", DbType.String, AnalyzeFieldName);
                    // Only the first table of the returned DataSet is used. If the procedure
                    // produces no result set, Tables[0] throws, and the last catch turns that into
                    // a ProgramException.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Exceptions already of the application's CrmCustomException type are rethrown
                // with their stack trace intact and are not logged again. This catch must stay
                // above the general Exception catch, because C# rejects a catch for a derived type
                // placed after its base.
                throw;
            }
            catch (DbException ex)
            {
                // A database failure is logged with the DATA_ACCESS_ERROR text followed by the
                // whole exception. Only its message is handed to ProgramException, so the full
                // stack trace survives only in the log entry.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure lands here: a null filter, a failed argument check, a missing
                // result table or a failed conversion of the row count. It is logged under
                // UNKNOWN_ERROR and wrapped the same way. The methods below repeat this three-step
                // catch chain unchanged.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 分页查询高级呼叫
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="rowCount">总记录数</param>
        /// <returns>呼叫记录集合</returns>
        public DataTable SelectCallerList(InterunitCallerFilter filter, int pageIndex, int pageSize, out int rowCount)
        {
            try
            {
                // pageIndex and pageSize are forwarded untouched, so the page numbering base is
                // whatever spCRM_SearchTel uses. No range check is made here.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SearchTel"))
                {
                    DbInstance.AddInParameter(cmd, "@chvTelNum", DbType.String, filter.Telphone);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.CallMinTime);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.CallMaxTime);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.Receiver);
                    // The filter's Receiver fills @chvEmployeeTypeID, while the signed-in user's
                    // TypeID goes to @EmployeeId. The two call-log list methods below use the same
                    // pairing.
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    // The size 4 matches the four bytes of an Int32. The procedure must assign
                    // this parameter for the count read below to succeed.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);

                    // Any result sets after the first are discarded.
                    var ret = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // This is read only after ExecuteDataSet has consumed the whole result,
                    // because ADO.NET fills output parameters once the reader is closed.
                    // Convert.ToInt32 throws on DBNull rather than returning zero, so an
                    // unassigned count ends up as a ProgramException.
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取联络类型团队呼叫记录
        /// </summary>
        /// <param name="interunitid">联络ID</param>
        /// <param name="filter">查询条件</param>
        public DataTable SelectCoCallerList(string interunitid, InterunitCallerFilter filter)
        {
            try
            {
                // Missing filter values are defaulted before the query, and the defaults are
                // written back into the caller's filter object, so the caller sees the changed
                // values after the call returns.
                if (!filter.CallMaxTime.HasValue)
                {
                    filter.CallMaxTime = DateTime.Now;
                }

                if (!filter.CallMinTime.HasValue)
                {
                    // The lower default is measured from the current time, not from the upper
                    // bound. For example, with only CallMaxTime set to a month ago, the range runs
                    // from ten years before now up to that month-old bound.
                    filter.CallMinTime = DateTime.Now.AddYears(-10);
                }

                if (string.IsNullOrWhiteSpace(filter.Receiver))
                {
                    // A null, empty or whitespace receiver is replaced by "%", so the procedure
                    // always gets a non-empty text value instead of null or spaces. The phone
                    // number below is treated the same way.
                    filter.Receiver = "%";
                }

                if (string.IsNullOrWhiteSpace(filter.Telphone))
                {
                    filter.Telphone = "%";
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CallLogList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvTelNum", DbType.String, filter.Telphone);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.CallMinTime);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.CallMaxTime);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.Receiver);
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, CurrentUserInfo.TypeID);
                    // Unlike the other call-log queries, this one is limited to the given contact
                    // through @InterunitID and is not paged. It returns every matching row and
                    // gives no count.
                    DbInstance.AddInParameter(cmd, "@InterunitID", DbType.String, interunitid);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取非联络类型团队的呼叫记录
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">页次</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="rowCount">总记录数</param>
        public DataTable SelectNoCoCallerList(InterunitCallerFilter filter, int pageIndex, int pageSize, out int rowCount)
        {
            try
            {
                // Takes the same parameters as SelectCallerList but calls spCRM_CallLogList2. None
                // of the defaulting done in SelectCoCallerList happens here, so null dates and a
                // blank phone or receiver reach the procedure as given.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CallLogList2"))
                {
                    DbInstance.AddInParameter(cmd, "@chvTelNum", DbType.String, filter.Telphone);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.CallMinTime);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.CallMaxTime);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.Receiver);
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);

                    var result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The total count follows the same rule as in SelectCallerList: it is valid
                    // only after the DataSet has been read, and a DBNull value fails the
                    // conversion.
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除呼叫记录集合
        /// </summary>
        /// <param name="logIds">呼叫记录集合</param>
        public void DeleteCallLogList(List<string> logIds)
        {
            try
            {
                // Builds one named parameter per id, so the id text itself never becomes part of
                // the SQL string. For example, ids ["7","9"] give @Id0 and @Id1 and the statement
                // DELETE CRM_InterunitTelLog WHERE Id IN(@Id0,@Id1). Duplicate ids each get their
                // own parameter and simply match the same row.
                List<string> paramNames = logIds.Select((id, index) => "@Id" + index).ToList();
                var deleteSql = string.Format("DELETE CRM_InterunitTelLog WHERE Id IN({0})", string.Join(",", paramNames));
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(deleteSql))
                {
                    // Names and values are paired by index, so paramNames must come from the same
                    // list, in the same order, before this loop runs. The single ExecuteNonQuery
                    // then removes all listed rows in one statement.
                    for (int i = 0; i < logIds.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, paramNames[i], DbType.String, logIds[i]);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 批量将呼叫计入团队成员
        /// </summary>
        /// <param name="interunitid">联络ID</param>
        /// <param name="logIds">呼叫记录集合</param>
        public void UpdateCallogCoInterunit(string interunitid, int[] logIds)
        {
            try
            {
                // The ids are ints, so they are joined straight into the IN list as digits. For
                // example, {3,7} gives WHERE Id IN(3,7). Only the new contact id travels as a
                // parameter.
                var updateSql = string.Format("UPDATE CRM_InterunitTelLog SET InterunitTypeID=@InterunitTypeID WHERE Id IN({0})", string.Join(",", logIds));
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(updateSql))
                {
                    // A null contact id is sent as an empty string, so the listed rows get '' in
                    // InterunitTypeID rather than NULL.
                    DbInstance.AddInParameter(cmd, "@InterunitTypeID", DbType.String, interunitid ?? string.Empty);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 分页查询修改日志联络
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="sortStr">排序</param>
        /// <param name="rowCount">总记录数</param>
        /// <returns>联络结果集</returns>
        public DataTable SelectHasChangeLogInterunitList(InterunitSearchFilter filter, int pageIndex, int pageSize, string sortStr, out int rowCount)
        {
            try
            {
                // Collects the advanced conditions as SQL text, one " AND a.column condition" line
                // for each. The whole block is passed to the procedure as the @chvCustormCondition
                // string, and it is empty when there are no conditions.
                StringWriter mSQL = new StringWriter();

                // Blank keywords are replaced by an empty string in the caller's filter, so
                // ReplaceSqlInjectChar further down always receives non-null text.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = string.Empty;
                }

                if (filter.AdvancedConditionList != null)
                {
                    foreach (var item in filter.AdvancedConditionList)
                    {
                        string errCodeCondition = string.Empty;

                        // Condition is lower-cased only for this comparison. A null Condition
                        // throws here, and the whole query fails as an unknown error.
                        if (item.Condition.ToLower() == "in")
                        {
                            var inCondition = item.Value.Split(',');
                            // For "in", Value is split on commas without trimming. Each piece goes
                            // through ReplaceSqlInjectChar and is wrapped in single quotes, so
                            // "A,B" becomes IN ('A','B') and "A, B" keeps the space inside ' B'.
                            List<string> arrStr = inCondition.Select(str => "'" + ZalvoLio.Common.Util.StringExt.ReplaceSqlInjectChar(str) + "'").ToList();
                            errCodeCondition = string.Format("IN ({0})", string.Join(",", arrStr));
                        }
                        else
                        {
                            // Every other operator must pass CheckOperator, and its value is
                            // always quoted. Numeric comparisons therefore compare against a
                            // string literal, "like" uses Value exactly as typed with no % added,
                            // and "between" is rejected on this path.
                            errCodeCondition = string.Format("{0} '{1}' ", CheckOperator(item.Condition), ZalvoLio.Common.Util.StringExt.ReplaceSqlInjectChar(item.Value));
                        }

                        // Display names for the classification and style columns map to other
                        // column names under alias a. For example, Classification2Name with "="
                        // and "5" yields " AND a.c2TypeID = '5' ".
                        switch (item.FieldName)
                        {
                            case "Classification1Name":
                                mSQL.WriteLine(string.Format(" AND a.c1TypeID {0}", errCodeCondition));
                                break;
                            case "Classification2Name":
                                mSQL.WriteLine(string.Format(" AND a.c2TypeID {0}", errCodeCondition));
                                break;
                            case "Classification3Name":
                                mSQL.WriteLine(string.Format(" AND a.c3TypeID {0}", errCodeCondition));
                                break;
                            case "Classification4Name":
                                mSQL.WriteLine(string.Format(" AND a.c4TypeID {0}", errCodeCondition));
                                break;
                            case "Classification6Name":
                                mSQL.WriteLine(string.Format(" AND a.c6TypeID {0}", errCodeCondition));
                                break;
                            case "Classification7Name":
                                mSQL.WriteLine(string.Format(" AND a.c7TypeID {0}", errCodeCondition));
                                break;
                            case "Classification8Name":
                                mSQL.WriteLine(string.Format(" AND a.c8TypeID {0}", errCodeCondition));
                                break;
                            case "StyleName":
                                mSQL.WriteLine(string.Format(" AND a.Style {0}", errCodeCondition));
                                break;
                            default:
                                // Any field name not listed above, including classification
                                // numbers that have no case here, is used as the column name
                                // itself once CheckFieldName has passed it.
                                mSQL.WriteLine(string.Format(" AND a.{0} {1}", CheckFieldName(item.FieldName), errCodeCondition));
                                break;
                        }
                    }
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitListForReport"))
                {
                    // Keywords go through ReplaceSqlInjectChar even though they travel as a
                    // parameter. The creator name further down gets the same treatment.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, ZalvoLio.Common.Util.StringExt.ReplaceSqlInjectChar(filter.Keywords));
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerModify", DbType.DateTime, filter.StartModifyDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperrModify", DbType.DateTime, filter.EndModifyDate);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(cmd, "@intClassification4", DbType.String, filter.Classification4);

                    // Class and signing status are not taken from the filter. Every call sends an
                    // empty class and -1.
                    DbInstance.AddInParameter(cmd, "@intClass", DbType.String, string.Empty);
                    DbInstance.AddInParameter(cmd, "@intIsSigned", DbType.Int32, -1);

                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, ZalvoLio.Common.Util.StringExt.ReplaceSqlInjectChar(filter.CreatorName));
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortStr);
                    // IsDeleted is converted to an integer and sent as its text, so true becomes
                    // "1" and false "0".
                    DbInstance.AddInParameter(cmd, "@chvDelFlag", DbType.String, Convert.ToInt32(filter.IsDeleted).ToString());
                    DbInstance.AddInParameter(cmd, "@strClassification6", DbType.String, filter.Classification6);
                    DbInstance.AddInParameter(cmd, "@strClassification7", DbType.String, filter.Classification7);
                    DbInstance.AddInParameter(cmd, "@strClassification8", DbType.String, filter.Classification8);
                    // The block holds one line per kept condition, each produced by WriteLine, and
                    // the procedure receives it verbatim.
                    DbInstance.AddInParameter(cmd, "@chvCustormCondition", DbType.String, mSQL.ToString());
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);

                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);

                    var ret = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));

                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询联络修改的详细字段
        /// </summary>
        /// <param name="interunitTypeId">联络guid</param>
        /// <param name="startChangeDate">开始时间</param>
        /// <param name="endChangeDate">结束时间</param>
        public DataTable SelectInterunitChangeDetail(string interunitTypeId, DateTime? startChangeDate, DateTime? endChangeDate)
        {
            try
            {
                // Completes a partial date range so the procedure always gets both bounds, ten
                // years apart. With neither bound set, the range runs from ten years ago to now.
                // With only the end set, it runs from ten years before that end up to the end.
                // With only the start set, it runs from the start to ten years after it. When both
                // are set, they are passed unchanged. These are local copies, so the caller's
                // values are not touched.
                if (!startChangeDate.HasValue && !endChangeDate.HasValue)
                {
                    startChangeDate = DateTime.Now.AddYears(-10);
                    endChangeDate = DateTime.Now;
                }
                else if (!startChangeDate.HasValue)
                {
                    startChangeDate = endChangeDate.Value.AddYears(-10);
                }
                else if (!endChangeDate.HasValue)
                {
                    endChangeDate = startChangeDate.Value.AddYears(10);
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SearchModifyForInitunit"))
                {
                    // Stored procedure parameters are matched by name, so these names must stay
                    // spelled exactly as the procedure declares them.
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@InitunitTypeID", DbType.String, interunitTypeId);
                    DbInstance.AddInParameter(cmd, "@ModifyStarDate", DbType.DateTime, startChangeDate);
                    DbInstance.AddInParameter(cmd, "@ModifyStarEnd", DbType.DateTime, endChangeDate);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 分页查询联合任务
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="sortStr">排序</param>
        /// <param name="returnAll">返回团队：1；联络：2</param>
        /// <returns>联合结果集</returns>
        public DataTable SelectCoSaleTaskAnalyzeData(InterCoSaleTaskAnalyzeFilter filter, int pageIndex, int pageSize, string sortStr, int returnAll)
        {
            try
            {
                // Keywords are rewritten through ReplaceSqlInjectChar only when non-empty, and the
                // result is stored back into the caller's filter.
                if (!string.IsNullOrEmpty(filter.Keywords))
                {
                    filter.Keywords = StringExt.ReplaceSqlInjectChar(filter.Keywords);
                }
                // Builds the same kind of " AND a.column condition" block as
                // SelectHasChangeLogInterunitList, but with more operators and only the StyleName
                // name mapping.
                StringWriter mSQL = new StringWriter();
                if (filter.CustormCondition != null)
                {
                    foreach (var item in filter.CustormCondition)
                    {
                        if (!string.IsNullOrEmpty(item.FieldName))
                        {
                            // A condition with no field name, or with both Value and MaxValue
                            // blank, is skipped without error and adds nothing to the block.
                            if (!string.IsNullOrWhiteSpace(item.Value) || !string.IsNullOrWhiteSpace(item.MaxValue))
                            {
                                string errCodeCondition = string.Empty;

                                // For "in", Value is split on commas and each piece is quoted
                                // after ReplaceSqlInjectChar, as in the other builder, so "X,Y"
                                // gives IN ('X','Y').
                                if (item.Condition.ToLower() == "in")
                                {
                                    var inCondition = item.Value.Split(',');
                                    List<string> arrStr = inCondition.Select(str => "'" + StringExt.ReplaceSqlInjectChar(str) + "'").ToList();
                                    errCodeCondition = string.Format("IN ({0})", string.Join(",", arrStr));
                                }
                                else if (item.Condition.ToLower() == "like")
                                {
                                    // Unlike the other builder, "like" here means "contains".
                                    // Value "abc" becomes LIKE '%abc%'.
                                    errCodeCondition = string.Format("LIKE '%{0}%'", StringExt.ReplaceSqlInjectChar(item.Value));
                                }
                                else if (item.Condition.ToLower() == "between")
                                {
                                    // "between" works as an open or closed numeric range. With
                                    // Value "10" and MaxValue "20", both bounds present give
                                    // "between 10 and 20 ", only MaxValue gives "<= 20" and only
                                    // Value gives ">= 10". Each bound is printed again by
                                    // CheckNumber and left unquoted, so a non-numeric bound throws
                                    // before reaching the SQL.
                                    if (string.IsNullOrWhiteSpace(item.Value))
                                    {
                                        errCodeCondition = string.Format("{0} {1}", "<=", CheckNumber(item.MaxValue));
                                    }
                                    else if (string.IsNullOrWhiteSpace(item.MaxValue))
                                    {
                                        errCodeCondition = string.Format("{0} {1}", ">=", CheckNumber(item.Value));
                                    }
                                    else
                                    {
                                        errCodeCondition = string.Format("{0} {1} and {2} ", "between", CheckNumber(item.Value), CheckNumber(item.MaxValue));
                                    }
                                }
                                else
                                {
                                    // Because "in", "like" and "between" are caught above in any
                                    // casing, only the comparison operators and "not like" reach
                                    // this point. Their value is quoted as typed, with no % added,
                                    // and a null Value becomes ''.
                                    errCodeCondition = string.Format("{0} '{1}'", CheckOperator(item.Condition), StringExt.ReplaceSqlInjectChar(item.Value ?? string.Empty));
                                }
                                // Only StyleName is renamed, to a.Style. Every other field name
                                // goes through CheckFieldName and is used as the column name, so
                                // field Bonus with between 10 and 20 gives " AND a.Bonus between
                                // 10 and 20 ".
                                switch (item.FieldName)
                                {
                                    case "StyleName":
                                        mSQL.WriteLine(string.Format(" AND a.Style {0}", errCodeCondition));
                                        break;
                                    default:
                                        mSQL.WriteLine(string.Format(" AND a.{0} {1}", CheckFieldName(item.FieldName), errCodeCondition));
                                        break;
                                }
                            }
                        }

                    }
                }
                // There is no output count here: the method returns the first table only, and
                // returnAll is forwarded unchanged.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SalesTaskCoQuryList"))
                {
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.TaskBeginCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.TaskEndCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmStageBegin", DbType.DateTime, filter.StageBeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmStageEnd", DbType.DateTime, filter.StageEndDate);
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.TaskStyle);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.TaskState);
                    DbInstance.AddInParameter(cmd, "@chvCommodityTypeID", DbType.String, filter.ProductTypeId);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.ExcutorName);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.AssistorName);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.TaskDepartment);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@IntStartBonus", DbType.Int32, filter.StartBonus);
                    DbInstance.AddInParameter(cmd, "@IntEndBonus", DbType.Int32, filter.EndBonus);
                    //此查询条件与页面上的查询条件同时生效
                    DbInstance.AddInParameter(cmd, "@szInterunitTypeID", DbType.String, filter.InterunitTypeID);
                    DbInstance.AddInParameter(cmd, "@szLinkManTypeID", DbType.String, filter.LinkManTypeID);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortStr);
                    //新增联络四个参数
                    DbInstance.AddInParameter(cmd, "@intInterunitClassification1", DbType.Int32, filter.InterunitClassification1);
                    DbInstance.AddInParameter(cmd, "@intInterunitClassification2", DbType.Int32, filter.InterunitClassification2);
                    DbInstance.AddInParameter(cmd, "@intInterunitClassification3", DbType.Int32, filter.InterunitClassification3);
                    DbInstance.AddInParameter(cmd, "@intInterunitClassification4", DbType.Int32, filter.InterunitClassification4);
                    DbInstance.AddInParameter(cmd, "@InterunitExpField1", DbType.String, filter.InterunitExpField1);
                    DbInstance.AddInParameter(cmd, "@InterunitExpField2", DbType.String, filter.InterunitExpField2);
                    DbInstance.AddInParameter(cmd, "@InterunitExpField3", DbType.String, filter.InterunitExpField3);
                    DbInstance.AddInParameter(cmd, "@InterunitStyle", DbType.String, filter.InterunitStyle);
                    //列表显示列扩展以及常用查询查询条件扩展
                    DbInstance.AddInParameter(cmd, "@chvCustormCondition", DbType.String, mSQL.ToString());
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    // HasCoInterunit is bound as a Boolean here. The activity, contract, fee and
                    // quote queries bind their co-contact flag as Int32, while the schedule and
                    // service queries use Boolean.
                    DbInstance.AddInParameter(cmd, "@chvIsCo", DbType.Boolean, filter.HasCoInterunit);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    var ret = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 分页查询联合活动
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="rowCount">总记录数</param>
        /// <returns>联合结果集</returns>
        public DataTable SelectCoActivityAnalyzeData(InterCoActivityAnalyzeFilter filter, int pageIndex, int pageSize, out int rowCount)
        {
            try
            {
                // Keywords are rewritten in the filter only when they contain non-whitespace text.
                // Blank or null keywords are passed as they are.
                if (!string.IsNullOrWhiteSpace(filter.ChvKeywords))
                {
                    filter.ChvKeywords = StringExt.ReplaceSqlInjectChar(filter.ChvKeywords);
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ActivityListCoQuryList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.ChvKeywords);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.ChvStyle);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.DtmDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.DtmDateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.IntClassification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, filter.IntClassification2);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.ChvDepartment);
                    // When a status is present, CheckStateTypeDBMap.ToDBString turns it into its
                    // database text. With no status, the parameter is null.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.ChvStatus.HasValue ? CheckStateTypeDBMap.ToDBString(filter.ChvStatus.Value) : null);
                    // Here the employee id comes from the filter rather than from CurrentUserInfo,
                    // so it is whatever the caller placed in EmployeeTypeID.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@chvCreator", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvDelFlag", DbType.String, filter.ChvDelFlag);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, filter.ChvSortField);
                    // This procedure takes its paging inputs as @intPageNo and @intCount rather
                    // than @PageIndex and @PageSize, yet still reports its total through
                    // @RowCount.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@chvInterunitTypeID", DbType.String, filter.ChvInterunitTypeID);
                    DbInstance.AddInParameter(cmd, "@intCount", DbType.Int32, pageSize);
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
                    // The co-contact flag IsHasCoInter is bound as an Int32 to @chvIsCo.
                    DbInstance.AddInParameter(cmd, "@chvIsCo", DbType.Int32, filter.IsHasCoInter);

                    var ret = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 分页查询联合合同
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="rowCount">总记录数</param>
        /// <returns>联合结果集</returns>
        public DataTable SelectCoContractAnalyzeData(CoContractAnalyzeFilter filter, int pageIndex, int pageSize, out int rowCount)
        {
            try
            {
                // Keywords follow the same write-back rule as in the activity query.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = StringExt.ReplaceSqlInjectChar(filter.Keywords);
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContractCoQuryList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, filter.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, filter.Subject);
                    DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.String, filter.ContractClassID);
                    DbInstance.AddInParameter(cmd, "@intContractStatus", DbType.Int32, filter.ContractStatus);
                    DbInstance.AddInParameter(cmd, "@chvcoInterunitTypeID", DbType.String, filter.CointerunitTypeID);
                    DbInstance.AddInParameter(cmd, "@chvProductID", DbType.String, filter.ProductID);
                    DbInstance.AddInParameter(cmd, "@dblUpperContractMoney", DbType.Currency, filter.UpperContractMoney);
                    DbInstance.AddInParameter(cmd, "@dblLowerContractMoney ", DbType.Currency, filter.LowerContractMoney);
                    DbInstance.AddInParameter(cmd, "@chvSignEmpoyeeID ", DbType.String, filter.SignEmpoyeeID);
                    DbInstance.AddInParameter(cmd, "@dtUpperSignDate", DbType.DateTime, filter.UpperSignDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerSignDate", DbType.DateTime, filter.LowerSignDate);
                    DbInstance.AddInParameter(cmd, "@dtUpperNullityDate", DbType.DateTime, filter.UpperNullityDate);
                    DbInstance.AddInParameter(cmd, "@dtLowerNullityDate", DbType.DateTime, filter.LowerNullityDate);
                    // The signed-in user's TypeID fills @chvCreatorTypeID, while the filter's
                    // CreatorTypeID1 goes to the separate @chvCreatorTypeID1 below.
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID1", DbType.String, filter.CreatorTypeID1);
                    // The filter's CheckStatus feeds @intisSigned and IsHasInter feeds @chvIsCo,
                    // both as Int32.
                    DbInstance.AddInParameter(cmd, "@intisSigned", DbType.Int32, filter.CheckStatus);
                    DbInstance.AddInParameter(cmd, "@chvIsCo", DbType.Int32, filter.IsHasInter);
                    var ret = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// Paged query for co-owned fee records through spCRM_FeeListCoQuryList. Before the call,
        /// keywords and both date ranges are rewritten inside the caller's filter.
        /// </summary>
        public DataTable SelectCoFeeAnalyzeData(CoFeeAnalyzeFilter filter, int pageIndex, int pageSize, out int rowCount)
        {
            try
            {
                // The check is IsNullOrEmpty, so whitespace-only keywords are also passed through
                // ReplaceSqlInjectChar.
                if (!string.IsNullOrEmpty(filter.Keywords))
                {
                    filter.Keywords = StringExt.ReplaceSqlInjectChar(filter.Keywords);
                }
                // Both date ranges are stretched to whole days: lower bounds go through ToMorning
                // and upper bounds through ToLateNight. The adjusted values are stored back into
                // the caller's filter, and null bounds stay null.
                if (filter.DateLowerLimit.HasValue)
                {
                    filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
                }
                if (filter.DateUpperLimit.HasValue)
                {
                    filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
                }
                if (filter.RealDateLowerLimit.HasValue)
                {
                    filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
                }
                if (filter.RealDateUpperLimit.HasValue)
                {
                    filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
                }



                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FeeListCoQuryList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@numLowerSum", DbType.String, filter.MinAmount);
                    DbInstance.AddInParameter(cmd, "@numUpperSum", DbType.String, filter.MaxAmount);
                    // The status is mapped with CheckStateTypeDBMap.ToDBString when present and
                    // sent as null otherwise, as in the activity query.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.Status.HasValue ? CheckStateTypeDBMap.ToDBString(filter.Status.Value) : null);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit ", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit ", DbType.DateTime, filter.DateUpperLimit);
                    // As in the activity query, the employee id comes from the filter, not from
                    // the signed-in user.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.InterunitName);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
                    DbInstance.AddInParameter(cmd, "@chvIsCo ", DbType.Int32, filter.IshasCoInter);

                    var ret = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 分页查询联合报价
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="rowCount">总记录数</param>
        /// <returns>联合结果集</returns>
        public DataTable SelectCoPriceAnalyzeData(CoPriceAnalyzeFilter filter, int pageIndex, int pageSize, out int rowCount)
        {
            try
            {
                // Keywords are rewritten in the filter only when they contain non-whitespace text.
                if (!string.IsNullOrWhiteSpace(filter.ChvKeywords))
                {
                    filter.ChvKeywords = StringExt.ReplaceSqlInjectChar(filter.ChvKeywords);
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ProvidePriceCoQuryList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.ChvKeywords);
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, filter.ChvTypeID);
                    DbInstance.AddInParameter(cmd, "@chvProductID", DbType.String, filter.ChvProductID);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.DtmDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.DtmDateUpperLimit);
                    // The signed-in user's TypeID is the employee parameter, while the filter's
                    // ChvCreatorTypeID is sent separately as the creator.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@intStatus", DbType.Int32, filter.IntStatus);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, filter.ChvSortField);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeId", DbType.String, filter.ChvCreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
                    // IntIsSigned feeds @intisSigned and IsHasCoInter feeds @chvIsCo, both as
                    // Int32.
                    DbInstance.AddInParameter(cmd, "@intisSigned", DbType.Int32, filter.IntIsSigned);
                    DbInstance.AddInParameter(cmd, "@chvIsCo ", DbType.Int32, filter.IsHasCoInter);
                    var ret = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 分页查询联合日程计划
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="rowCount">总记录数</param>
        /// <returns>联合结果集</returns>
        public DataTable SelectCoScheduleAnalyzeData(CoScheduleAnalyzeFilter filter, int pageIndex, int pageSize, out int rowCount)
        {
            try
            {
                // Only the upper date is changed, to ToLateNight of its day, and written back into
                // the filter. BeginDate is sent as given, and keywords get no ReplaceSqlInjectChar
                // step in this method.
                if (filter.EndDate.HasValue)
                {
                    filter.EndDate = filter.EndDate.Value.ToLateNight();
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ScheduleCoQuryList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.CoInterunitName);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    // CompleteState is bound as an Int32 to @chvStatus.
                    DbInstance.AddInParameter(cmd, "@chvStatus", DbType.Int32, filter.CompleteState);
                    // The employee id and the sort text both come from the filter.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@chvSort", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
                    DbInstance.AddInParameter(cmd, "@chvIsCo", DbType.Boolean, filter.IsHasCoInter);

                    var ret = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 分页查询联合服务
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="rowCount">总记录数</param>
        /// <returns>联合结果集</returns>
        public DataTable SelectCoServiceAnalyzeData(CoServiceAnalyzeFilter filter, int pageIndex, int pageSize, out int rowCount)
        {
            try
            {
                // The filter is passed straight through, with no rewriting of keywords or dates
                // and no defaults.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageCoQuryList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Key);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    // Page number and size are bound twice with the same values: once as
                    // @nPageNo/@nPageSize and again below as @PageIndex/@PageSize.
                    DbInstance.AddInParameter(cmd, "@nPageNo ", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@nPageSize ", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID ", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@nStatus ", DbType.String, filter.ProcessState);
                    DbInstance.AddInParameter(cmd, "@chvCommodityName ", DbType.String, filter.ServiceProduct);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
                    // IsHasCoInterunit is bound as a Boolean, matching the schedule and co-task
                    // queries.
                    DbInstance.AddInParameter(cmd, "@chvIsCo", DbType.Boolean, filter.IsHasCoInterunit);
                    var ret = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // As in every paged method, rowCount is assigned only after the DataSet has
                    // been read, and only on success. On failure the method throws instead of
                    // returning.
                    rowCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

    }
}
