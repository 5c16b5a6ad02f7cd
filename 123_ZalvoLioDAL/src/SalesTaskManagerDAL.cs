/*
 * Reads and writes sales tasks and the records attached to them: stage details, colleague links,
 * comments, targets, progress notes, transfers, competitors, demands and SWOT analyses. Every
 * method follows the same path. It builds a DbCommand from the shared DbInstance, either as a
 * stored procedure or as SQL text, binds values from its arguments or from CurrentUserInfo,
 * executes, and returns a DataTable, DataSet, scalar or nothing. Failures are translated uniformly
 * by three catches, except in the two update methods that have no try block. SelectSalesTaskList
 * also turns a list of advanced conditions into SQL text, using the private helpers ToSqlLiteral
 * and TryFormatNumber.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using System.IO;
using System.Globalization;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 销售分级管理数据访问
    /// </summary>
    public class SalesTaskManagerDAL : CrmDalBase
    {
        #region 销售机会业务
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="filter">销售机会过滤条件</param>
        /// <param name="pageIndex">分页页号</param>
        /// <param name="pageSize">分页大小</param>
        public DataTable SelectCoSalesTaskList(SalesTaskFilter filter, int pageIndex, int pageSize, out int RowCount)
        {
            #region 存储过程定义
            /*
            * 输入参数
            @dtmStartDate -- 开始日期
            @dtmEndDate  -- 结束日期
            @dtmStageBegin -- 阶段开始日期
            @dtmStageEnd -- 阶段结束日期
            @chvKeywords 
            @chvStyle -- 销售任务风格
            @intClassification1 -- 销售状态
            @chvCommodityTypeID -- 意向产品
            @chvCreatorName -- 销售员
            @chvExcutorName -- 销售人员
            @chvAssistorName -- 销售助理
            @chvDepartment -- 所属部门
            @IntStartBonus -- 概率开始值
            @IntEndBonus -- 概率结束值
            @szInterunitTypeID -- 客户ID
            @szLinkManTypeID -- 联系人ID
            @chvSortField
            @IntInterunitClassification1  -- 客户级别
            @IntInterunitClassification2  -- 办事处级别
            @IntInterunitClassification3 -- 洽谈级别
            @IntInterunitClassification4 -- 客户状态
            @chvInterunitExpField1 -- 自定义1
            @chvInterunitExpField2 -- 自定义2
            @IntExceedType -- 客户公海类型（transfer用得到）
            @InterunitStyle -- 客户属性
            @chvCustormCondition -- 自定义查询条件
            @chvPageNo
            @intPageSize
            */
            #endregion

            try
            {
                //处理空格
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // Blank or whitespace keywords are stored back as an empty string. The
                    // ReplaceSqlInjectChar call below therefore always receives a non-null string,
                    // and the procedure gets "" rather than NULL or a run of spaces.
                    filter.Keywords = string.Empty;
                }

                // 处理销售行业
                if (!string.IsNullOrWhiteSpace(filter.excelueds))
                {
                    // Each comma-separated entry is wrapped in single quotes, with any quote
                    // inside it doubled, so the procedure receives a ready-made SQL list: a,b'c
                    // becomes 'a','b''c'. The change is written back into the filter object.
                    // Passing the same filter to this method again would therefore wrap the
                    // already quoted values a second time. A blank value is passed on untouched.
                    filter.excelueds = String.Join(",", filter.excelueds.Split(',').Select(str => "'" + str.Replace("'", "''") + "'"));
                }

                // Runs spCRM_CoSalesTaskAddList and returns only its first result table, which
                // holds one page. The number of all matching rows comes back separately through
                // the @RowCount output parameter and is handed to the caller through the RowCount
                // out argument.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CoSalesTaskAddList"))
                {
                    // ObjectA is sent as its ToString text, and ObjectATypeId is sent next to it
                    // as a separate id.
                    DbInstance.AddInParameter(dbCommand, "@chvObjectA", DbType.String, filter.ObjectA.ToString());
                    DbInstance.AddInParameter(dbCommand, "@chvObjectATypeID", DbType.String, filter.ObjectATypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    // The current user's TypeID is bound here rather than a filter field, so two
                    // users running the same filter can get different rows.
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@StartCreateDate", DbType.String, filter.DtmStartDate);
                    DbInstance.AddInParameter(dbCommand, "@EndCreateDate", DbType.String, filter.DtmEndDate);
                    DbInstance.AddInParameter(dbCommand, "@CreatorName", DbType.String, filter.ChvCreatorName);
                    // excelueds arrives here in the quoted form produced above, or unchanged when
                    // it was blank.
                    DbInstance.AddInParameter(dbCommand, "@excelueds", DbType.String, filter.excelueds);
                    DbInstance.AddInParameter(dbCommand, "@Department", DbType.String, filter.ChvDepartment);
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);
                    // The output parameter must be declared before execution. Its value can only
                    // be read once ExecuteDataSet has finished, which is why RowCount is read
                    // after the table has been taken.
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int32, 4);

                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The direct cast expects the procedure to set @RowCount. A NULL output
                    // arrives as DBNull, fails the cast, and reaches the caller as a
                    // ProgramException through the last catch.
                    RowCount = (int)DbInstance.GetParameterValue(dbCommand, "@RowCount");

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown unchanged, so business errors raised further down
                // keep their type. This catch has to stay ahead of the general Exception catch;
                // otherwise it would be wrapped like any other failure.
                throw;
            }
            catch (DbException e)
            {
                // Database failures are logged with the UILang data-access text followed by the
                // full exception. A ProgramException is then thrown that carries only the message,
                // so the stack trace and inner exception survive only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                // Every other failure, such as a null filter, a failed cast or a missing result
                // table, is logged under the unknown-error text and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="mainObjectType">主业务对象</param>
        /// <param name="mainObjectId">主业务对象ID</param>
        /// <param name="maxCount">最大获取数量</param>
        /// <returns></returns>
        public DataTable SelectCoSalesTaskList(CrmBizObjectType mainObjectType, string mainObjectId, int maxCount, int pageIndex = -1, int pageSize = 30)
        {
            try
            {
                // Lists the sales tasks linked to one main business object through
                // spCRM_CoObjectListTop. The main object's type and id form side A, and side B is
                // fixed to SalesTask. Both enum values are converted by
                // CrmBizObjectTypeDBMap.ToDBString to their database spelling.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObjectType));
                    DbInstance.AddInParameter(dbCommand, "@chvObjectATypeID", DbType.String, mainObjectId);
                    DbInstance.AddInParameter(dbCommand, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.SalesTask));
                    // maxCount is passed as @intMaxRecorderCount. pageIndex and pageSize go along
                    // with it, and when the caller leaves them out the values -1 and 30 are sent
                    // unchanged.
                    DbInstance.AddInParameter(dbCommand, "@intMaxRecorderCount", DbType.Int32, maxCount);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);

                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, pageSize);
                    // Only the first result table is returned. Unlike the filter overload, this
                    // one reports no total count.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 获取销售风格
        /// </summary>
        public DataTable SelectSalesTaskStyle(string employeeTypeID)
        {
            try
            {
                // Chooses between two queries by the current user's admin flag. Both exclude the
                // style whose TypeID is '00001' and sort by TypeID.
                string sqlStr = string.Empty;

                if (CurrentUserInfo.IsAdmin)
                {
                    // Administrators get every style row with all columns.
                    sqlStr = "SELECT * FROM CRM_SalesTaskStyle WHERE TypeID <> '00001' ORDER BY typeid";
                }
                else
                {
                    // Other users get only the styles whose TypeID starts with one of the
                    // righttypeid values returned by fn_getUserDataRight for 'sale' and 'style'.
                    // The left(...)=... test is a prefix match: a right of '0002' admits '0002'
                    // and '00020003' but not '0003'.
                    sqlStr = "SELECT a.* FROM CRM_SalesTaskStyle a inner join  dbo.fn_getUserDataRight(@EmployeeTypeID,'sale','style') b " +
                        "on left(a.TypeID,len(b.righttypeid))=b.righttypeid WHERE a.TypeID <> '00001' ORDER BY a.typeid";
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // The parameter is bound in both branches, although the administrator text
                    // does not use it. The rights lookup uses the employeeTypeID argument, while
                    // the branch choice above uses CurrentUserInfo, so the two can refer to
                    // different employees.
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, employeeTypeID.ReplaceSqlInjectChar());

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="filter">销售机会过滤条件</param>
        /// <param name="returnAll">是否返回所有结果（0：分页查询）</param>
        /// <param name="pageIndex">分页页号</param>
        /// <param name="pageSize">分页大小</param>
        public DataTable SelectSalesTaskList(SalesTaskFilter filter, int pageIndex, int pageSize, int returnAll, bool isTotal)
        {
            #region 存储过程定义
            /*
            * 输入参数
            @dtmStartDate -- 开始日期
            @dtmEndDate  -- 结束日期
            @dtmStageBegin -- 阶段开始日期
            @dtmStageEnd -- 阶段结束日期
            @chvKeywords 
            @chvStyle -- 销售任务风格
            @intClassification1 -- 销售状态
            @chvCommodityTypeID -- 意向产品
            @chvCreatorName -- 销售员
            @chvExcutorName -- 销售人员
            @chvAssistorName -- 销售助理
            @chvDepartment -- 所属部门
            @IntStartBonus -- 概率开始值
            @IntEndBonus -- 概率结束值
            @szInterunitTypeID -- 客户ID
            @szLinkManTypeID -- 联系人ID
            @chvSortField
            @IntInterunitClassification1  -- 客户级别
            @IntInterunitClassification2  -- 办事处级别
            @IntInterunitClassification3 -- 洽谈级别
            @IntInterunitClassification4 -- 客户状态
            @chvInterunitExpField1 -- 自定义1
            @chvInterunitExpField2 -- 自定义2
            @IntExceedType -- 客户公海类型（transfer用得到）
            @InterunitStyle -- 客户属性
            @chvCustormCondition -- 自定义查询条件
            @chvPageNo
            @intPageSize
            */
            #endregion

            try
            {
                // Collects the advanced-search fragments as one " AND ..." line per accepted
                // condition. The finished text is sent as @chvCustormCondition. It stays empty
                // when the list is null, empty or contains no usable condition.
                StringWriter writer = new StringWriter();
                //处理空格
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // Blank keywords are normalized here as well, so chvKeywords is bound as an
                    // empty string rather than NULL or spaces.
                    filter.Keywords = string.Empty;
                }

                // 处理高级查询条件
                if (filter.AdvancedConditionList != null)
                {
                    // Conditions are processed in list order and independently of each other. A
                    // condition that cannot be turned into SQL is skipped with continue, and
                    // nothing is reported to the caller.
                    foreach (var condition in filter.AdvancedConditionList)
                    {
                        // A condition counts only when it has a field name, an operator, and at
                        // least one of a lower or an upper value. For example, a between condition
                        // with only MaxValue 20 passes this test.
                        if (!string.IsNullOrWhiteSpace(condition.FieldName) && !string.IsNullOrWhiteSpace(condition.Condition) && (!string.IsNullOrWhiteSpace(condition.Value) || !string.IsNullOrWhiteSpace(condition.MaxValue)))
                        {
                            string conditionStr = string.Empty;
                            // The operator is compared in lower case, so IN, In and in all take
                            // this branch; notin, like and between are matched the same way.
                            if (condition.Condition.ToLower() == "in")
                            {
                                // A Value of A,B becomes IN ('A','B'). Each item is quoted with
                                // inner quotes doubled. Items are not trimmed, so A, B produces '
                                // B' with its leading space.
                                List<string> values = condition.Value.Split(',').Select(str => "'" + str.Replace("'", "''") + "'").ToList();
                                conditionStr = string.Format("IN ({0})", string.Join(",", values));
                            }
                            else if (condition.Condition.ToLower() == "notin")
                            {
                                // Uses the same item quoting as IN and produces NOT IN ('A','B').
                                // The fragment is then written for the field exactly like any
                                // other condition.
                                conditionStr = string.Format("NOT IN ({0})", string.Join(",", condition.Value.Split(',').Select(str => "'" + str.Replace("'", "''") + "'").ToList()));
                            }
                            else if (condition.Condition.ToLower() == "like")
                            {
                                // The value is wrapped for a contains match: abc gives LIKE
                                // '%abc%'. string.Join over a single string returns that string
                                // unchanged. The quote doubling is done by ToSqlLiteral after
                                // ReplaceSqlInjectChar. The % and _ characters typed by the user
                                // keep their wildcard meaning.
                                conditionStr = string.Format("LIKE '%{0}%'", string.Join(",", ToSqlLiteral(condition.Value.ReplaceSqlInjectChar())));
                            }
                            else if (condition.Condition.ToLower() == "between")
                            {
                                // For numeric fields each bound is parsed and printed again in
                                // invariant form before use. Only digits, a minus sign and a
                                // decimal point therefore reach the SQL text, and no quotes are
                                // added.
                                if (condition.DataType == FieldAbstractDataType.Number) // 数值型
                                {
                                    string minNumber = null;
                                    string maxNumber = null;
                                    // A bound that is present but is not a number drops the whole
                                    // condition. A Value of 10 with a MaxValue of abc adds nothing
                                    // at all, rather than a one-sided test on 10.
                                    if ((!string.IsNullOrWhiteSpace(condition.Value) && !TryFormatNumber(condition.Value, out minNumber))
                                        || (!string.IsNullOrWhiteSpace(condition.MaxValue) && !TryFormatNumber(condition.MaxValue, out maxNumber)))
                                    {
                                        continue;
                                    }
                                    // With both bounds, Value 10 and MaxValue 20 give BETWEEN 10
                                    // AND 20, which includes both ends.
                                    if (!string.IsNullOrWhiteSpace(condition.Value) && !string.IsNullOrWhiteSpace(condition.MaxValue))
                                    {
                                        conditionStr = string.Format("  BETWEEN {0} AND {1}", minNumber, maxNumber);
                                    }
                                    else if (!string.IsNullOrWhiteSpace(condition.Value))
                                    {
                                        // With only the lower bound, 10 gives >= 10, with no upper
                                        // limit.
                                        conditionStr = string.Format("  >= {0}", minNumber);
                                    }
                                    else if (!string.IsNullOrWhiteSpace(condition.MaxValue))
                                    {
                                        // With only the upper bound, 20 gives <= 20.
                                        conditionStr = string.Format("  <= {0}", maxNumber);
                                    }
                                }
                                else if (condition.DataType == FieldAbstractDataType.DateOrDateTime) // 日期型
                                {
                                    // Date bounds are not parsed here. They are placed inside
                                    // quoted literals with inner quotes doubled, so the server has
                                    // to accept the text format as a date.
                                    if (!string.IsNullOrWhiteSpace(condition.Value) && !string.IsNullOrWhiteSpace(condition.MaxValue))
                                    {
                                        // Both dates are present, so a closed range results. When
                                        // the upper value is a bare date it is read as midnight of
                                        // that day.
                                        conditionStr = string.Format(" BETWEEN '{0}' AND '{1}'", ToSqlLiteral(condition.Value), ToSqlLiteral(condition.MaxValue));
                                    }
                                    else if (!string.IsNullOrWhiteSpace(condition.Value))
                                    {
                                        // With only the start date, the condition is >= that date.
                                        conditionStr = string.Format("  >= '{0}'", ToSqlLiteral(condition.Value));
                                    }
                                    else if (!string.IsNullOrWhiteSpace(condition.MaxValue))
                                    {
                                        // With only the end date, the condition is <= that date.
                                        conditionStr = string.Format("  <= '{0}'", ToSqlLiteral(condition.MaxValue));
                                    }
                                }
                            }
                            else
                            {
                                // Any other operator is trimmed and must exactly match one of the
                                // seven comparison operators listed. Anything else, for example
                                // "=>" or "contains", drops the condition. Only these seven
                                // operator strings can therefore appear in the text.
                                string op = condition.Condition.Trim();
                                if (!new[] { "=", "<>", "!=", ">", "<", ">=", "<=" }.Contains(op))
                                {
                                    continue;
                                }
                                // The value is always quoted, with ReplaceSqlInjectChar applied
                                // and quotes doubled. O'Neil with = gives = 'O''Neil', and 5 with
                                // > gives > '5', which the server has to compare against the
                                // column's type.
                                conditionStr = string.Format("{0} '{1}' ", op, ToSqlLiteral(condition.Value.ReplaceSqlInjectChar()));
                            }
                            // The field name decides the column. StyleName is mapped to the Style
                            // column; every other name is used as a column of the table aliased a.
                            switch (condition.FieldName)
                            {
                                case "StyleName":
                                    // For example, an IN condition on StyleName becomes " AND
                                    // a.Style IN ('01','02')".
                                    writer.WriteLine(string.Format(" AND a.Style {0}", conditionStr));
                                    break;
                                default:

                                    // The name is placed in brackets with any closing bracket
                                    // doubled. Sum becomes a.[Sum], and x]y becomes a.[x]]y], so
                                    // the name stays a single identifier.
                                    writer.WriteLine(string.Format(" AND a.[{0}] {1}", condition.FieldName.Replace("]", "]]"), conditionStr));
                                    break;
                            }
                        }
                    }
                }
                // spCRM_SalesTaskList2 receives the filter values as they stand, plus the built
                // condition text and the paging switches. The parameter names here are written
                // without the @ prefix.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskList2"))
                {
                    DbInstance.AddInParameter(dbCommand, "dtmStartDate", DbType.String, filter.DtmStartDate);
                    DbInstance.AddInParameter(dbCommand, "dtmEndDate", DbType.String, filter.DtmEndDate);
                    DbInstance.AddInParameter(dbCommand, "dtmStageBegin", DbType.String, filter.DtmStageBegin);
                    DbInstance.AddInParameter(dbCommand, "dtmStageEnd", DbType.String, filter.DtmStageEnd);
                    // Keywords are bound without ReplaceSqlInjectChar here, unlike in the
                    // CoSalesTask list.
                    DbInstance.AddInParameter(dbCommand, "chvKeywords", DbType.String, filter.Keywords);

                    DbInstance.AddInParameter(dbCommand, "chvStyle", DbType.String, filter.ChvStyle);
                    DbInstance.AddInParameter(dbCommand, "intClassification1", DbType.Int32, filter.IntClassification1);
                    DbInstance.AddInParameter(dbCommand, "chvCommodityTypeID", DbType.String, filter.ChvCommodityTypeID);

                    DbInstance.AddInParameter(dbCommand, "chvCreatorName", DbType.String, filter.ChvCreatorName);
                    DbInstance.AddInParameter(dbCommand, "chvExcutorName", DbType.String, filter.ChvExcutorName);
                    DbInstance.AddInParameter(dbCommand, "chvAssistorName", DbType.String, filter.ChvAssistorName);
                    DbInstance.AddInParameter(dbCommand, "chvDepartment", DbType.String, filter.ChvDepartment);
                    // As in the other list, the current user's TypeID is added, so the same filter
                    // gives different rows for different users.
                    DbInstance.AddInParameter(dbCommand, "chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);

                    DbInstance.AddInParameter(dbCommand, "IntStartBonus", DbType.Int32, filter.IntStartBonus);
                    DbInstance.AddInParameter(dbCommand, "IntEndBonus", DbType.String, filter.IntEndBonus);

                    DbInstance.AddInParameter(dbCommand, "szInterunitTypeID", DbType.String, filter.SzInterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "szLinkManTypeID", DbType.String, filter.SzLinkManTypeID);
                    DbInstance.AddInParameter(dbCommand, "chvSortField", DbType.String, filter.ChvSortField);
                    DbInstance.AddInParameter(dbCommand, "intInterunitClassification1", DbType.Int32, filter.IntInterunitClassification1);
                    DbInstance.AddInParameter(dbCommand, "intInterunitClassification2", DbType.Int32, filter.IntInterunitClassification2);
                    DbInstance.AddInParameter(dbCommand, "intInterunitClassification3", DbType.Int32, filter.IntInterunitClassification3);
                    DbInstance.AddInParameter(dbCommand, "intInterunitClassification4", DbType.Int32, filter.IntInterunitClassification4);
                    DbInstance.AddInParameter(dbCommand, "InterunitExpField1", DbType.String, filter.InterunitExpField1);
                    DbInstance.AddInParameter(dbCommand, "InterunitExpField2", DbType.String, filter.InterunitExpField2);
                    DbInstance.AddInParameter(dbCommand, "InterunitExpField3", DbType.String, filter.InterunitExpField3);
                    DbInstance.AddInParameter(dbCommand, "InterunitStyle", DbType.String, filter.InterunitStyle);
                    DbInstance.AddInParameter(dbCommand, "ExceedStateType", DbType.Int32, filter.ExceedStateType);
                    // Here the text collected by the writer is handed over: one line per accepted
                    // advanced condition, or an empty string.
                    DbInstance.AddInParameter(dbCommand, "chvCustormCondition", DbType.String, writer.ToString());
                    // pageIndex and pageSize are passed to the procedure rather than applied here.
                    // returnAll and isTotal go after them.
                    DbInstance.AddInParameter(dbCommand, "chvPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "intPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "returnAll", DbType.Int32, returnAll);
                    DbInstance.AddInParameter(dbCommand, "isTotal", DbType.Int32, isTotal);
                    // Only Tables[0] of the returned DataSet is handed back. Any further result
                    // sets the procedure emits are dropped.
                    DataSet ds= DbInstance.ExecuteDataSet(dbCommand);
                    DataTable dt = ds.Tables[0];


                    return dt;
                    
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Produces the inside of a single-quoted SQL literal by doubling each quote, so O'Neil
        /// becomes O''Neil. A null value gives an empty string, so callers need no null check. The
        /// surrounding quotes are not added here; the format strings that call this supply them.
        /// </summary>
        private static string ToSqlLiteral(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Used only for numeric between bounds. The value is parsed as a decimal and printed
        /// again, so that the SQL text holds a plain invariant number.
        /// </summary>
        private static bool TryFormatNumber(string value, out string number)
        {
            decimal d;
            // NumberStyles.Number with the invariant culture allows surrounding spaces, a leading
            // sign, a dot as decimal point and commas as group separators: " -1,234.50 " parses to
            // -1234.50. A comma meant as a decimal separator is read as a group separator, so 1,5
            // parses as 15. The value must not be null because Trim is called on it; the caller
            // checks IsNullOrWhiteSpace first.
            if (decimal.TryParse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
            {
                // decimal keeps the scale it parsed, so 12.50 is printed as 12.50 rather than
                // 12.5.
                number = d.ToString(CultureInfo.InvariantCulture);
                return true;
            }
            // On failure, number is null and the false result tells the caller to drop the
            // condition.
            number = null;
            return false;
        }

        /// <summary>
        /// 添加销售机会
        /// </summary>
        /// <param name="salesTask"></param>
        /// <param name="typeId">销售机会ID</param>
        public void InsertSalesTask(SalesTaskInfo salesTask, out string typeId)
        {
            #region 存储过程定义

            /*
            @chvInterunitTypeID
            @chvSubject
            @numSum
            @numLastMoney
            @intStatusID
            @chvDescription
            @chvField1
            @chvField2
            @chvField3
            @chvField4
            @chvField5
            @chvDepartment
            @intDepartmentRange
            @chvCreatorTypeID
            @chvExcutorTypeID
            @chvAssistor1TypeID
            @chvAssistor2TypeID
            @intClassification1
            @chvStyle
            @dCompleteDate
            @dPlanEndTime
            @chvTypeID - RETURN新建的销售机会ID
            @return - RETURN结果码
            */
            #endregion
            try
            {
                // typeId starts empty and is replaced only when the procedure reports success. An
                // empty typeId after the call is how the caller learns that no task was created.
                typeId = string.Empty;

                // spCRM_SalesTaskAdd receives every SalesTaskInfo field. The new task's TypeID
                // comes back through the @chvTypeID output, and the outcome code through the
                // return value.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitTypeID", DbType.String, salesTask.InterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, salesTask.Subject);
                    DbInstance.AddInParameter(dbCommand, "@numSum", DbType.Decimal, salesTask.Sum);
                    DbInstance.AddInParameter(dbCommand, "@numLastMoney", DbType.Decimal, salesTask.LastMoney);
                    DbInstance.AddInParameter(dbCommand, "@intStatusID", DbType.Int32, salesTask.StatusID);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, salesTask.Description);
                    DbInstance.AddInParameter(dbCommand, "@chvField1", DbType.String, salesTask.Field1);
                    DbInstance.AddInParameter(dbCommand, "@chvField2", DbType.String, salesTask.Field2);
                    DbInstance.AddInParameter(dbCommand, "@chvField3", DbType.String, salesTask.Field3);
                    DbInstance.AddInParameter(dbCommand, "@chvField4", DbType.String, salesTask.Field4);
                    DbInstance.AddInParameter(dbCommand, "@chvField5", DbType.String, salesTask.Field5);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, salesTask.Department);
                    DbInstance.AddInParameter(dbCommand, "@intDepartmentRange", DbType.Int32, salesTask.DepartmentRange);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, salesTask.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvExcutorTypeID", DbType.String, salesTask.ExcutorTypeID);
                    // Null, empty or whitespace assistor ids are all sent as an empty string,
                    // never as NULL. The same rule applies to the second assistor below.
                    DbInstance.AddInParameter(dbCommand, "@chvAssistor1TypeID", DbType.String, String.IsNullOrWhiteSpace(salesTask.Assistor1TypeID) ? "" : salesTask.Assistor1TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvAssistor2TypeID", DbType.String, String.IsNullOrWhiteSpace(salesTask.Assistor2TypeID) ? "" : salesTask.Assistor2TypeID);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, salesTask.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, salesTask.Style);
                    DbInstance.AddInParameter(dbCommand, "@dCompleteDate", DbType.DateTime, salesTask.CompleteDate);
                    DbInstance.AddInParameter(dbCommand, "@dPlanEndTime", DbType.DateTime, salesTask.PlanEndTime);
                    // Up to 30 characters are read back for the new TypeID.
                    DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String, 30);
                    // The return value parameter is typed as String so that its text can be
                    // compared with "0" below.
                    DbInstance.AddParameter(dbCommand, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    DbInstance.ExecuteNonQuery(dbCommand);

                    // Only a return code of 0 counts as success. Any other code raises no
                    // exception; the method simply returns with typeId still empty.
                    if (dbCommand.Parameters["@return"].Value.ToString() == "0")
                    {
                        // The output value is read only on success, so a failed insert never hands
                        // back a partial id.
                        typeId = DbInstance.GetParameterValue(dbCommand, "@chvTypeID").ToString();
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 添加阶段状态
        /// </summary>
        /// <param name="detailInfo"></param>
        public void InsertSalesTaskDetail(SalesTaskDetailInfo detailInfo)
        {
            #region 存储过程定义
            /*
               @intType 
               @chvSalesTaskTypeID 
               @intStatusID 
               @numSum 
               @chvCreatorTypeID 
               @CreateDate 
               @chvDate 
               @chvDescription 
               @Id 
             */
            #endregion
            try
            {
                // Adds one stage-status row through spCRM_SalesTaskDetailAdd. The generated id is
                // then written back into detailInfo.ID, so the caller's object is updated in
                // place.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskDetailAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@intType", DbType.String, detailInfo.Type);
                    DbInstance.AddInParameter(dbCommand, "@intStatusID", DbType.String, detailInfo.StatusID);
                    DbInstance.AddInParameter(dbCommand, "@numSum", DbType.String, detailInfo.Sum);
                    DbInstance.AddInParameter(dbCommand, "@chvSalesTaskTypeID", DbType.String, detailInfo.SalesTaskTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, detailInfo.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmDate", DbType.String, detailInfo.Date);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, detailInfo.Description);
                    // The id output is declared before execution, so it can be read once
                    // ExecuteNonQuery returns.
                    DbInstance.AddOutParameter(dbCommand, "@id", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // The direct cast needs the procedure to set the id. A NULL output would fail
                    // the cast and reach the caller as a ProgramException.
                    detailInfo.ID = (int)DbInstance.GetParameterValue(dbCommand, "@Id");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新销售机会
        /// </summary>
        /// <param name="salesTask"></param>
        public void UpdateSalesTask(SalesTaskInfo salesTask)
        {
            #region 存储过程定义
            /*
             * @intStatusID
               @chvDepartment
               @chvAssistor1TypeID
               @chvField5
               @chvField4
               @chvField3
               @chvField2
               @chvField1
               @chvDescription
               @dCompleteDate
               @chvAssistor2TypeID
               @chvExcutorTypeID
               @numLastMoney
               @chvTypeID
               @chvModifyTypeID
               @intDepartmentRange
               @numSum
               @chvInterunitTypeID
               @dPlanEndTime
               @chvSubject
               @intClassification1
               @chvStyle
               @chvCreatorTypeID
            */
            #endregion
            try
            {
                // Updates the task identified by salesTask.TypeID through spCRM_SalesTaskEdit. All
                // fields are sent in one call, so the object should be fully loaded first; a
                // property left at its default is written as that default.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskEdit"))
                {
                    // StatusID and, further down, Sum are bound as strings, while LastMoney is
                    // bound as a decimal.
                    DbInstance.AddInParameter(dbCommand, "@intStatusID", DbType.String, salesTask.StatusID);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, salesTask.Department);
                    // Both assistor parameters are always empty strings here, whatever
                    // Assistor1TypeID and Assistor2TypeID hold on the object.
                    DbInstance.AddInParameter(dbCommand, "@chvAssistor1TypeID", DbType.String, string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvField5", DbType.String, salesTask.Field5);
                    DbInstance.AddInParameter(dbCommand, "@chvField4", DbType.String, salesTask.Field4);
                    DbInstance.AddInParameter(dbCommand, "@chvField3", DbType.String, salesTask.Field3);
                    DbInstance.AddInParameter(dbCommand, "@chvField2", DbType.String, salesTask.Field2);
                    DbInstance.AddInParameter(dbCommand, "@chvField1", DbType.String, salesTask.Field1);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, salesTask.Description);
                    DbInstance.AddInParameter(dbCommand, "@dCompleteDate", DbType.DateTime, salesTask.CompleteDate);
                    DbInstance.AddInParameter(dbCommand, "@chvAssistor2TypeID", DbType.String, string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvExcutorTypeID", DbType.String, salesTask.ExcutorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@numLastMoney", DbType.Decimal, salesTask.LastMoney);
                    // TypeID selects the row to change, and ModifyTypeID is sent next to it in the
                    // same call.
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, salesTask.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvModifyTypeID", DbType.String, salesTask.ModifyTypeID);
                    DbInstance.AddInParameter(dbCommand, "@intDepartmentRange", DbType.Int32, salesTask.DepartmentRange);
                    DbInstance.AddInParameter(dbCommand, "@numSum", DbType.String, salesTask.Sum);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitTypeID", DbType.String, salesTask.InterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dPlanEndTime", DbType.DateTime, salesTask.PlanEndTime);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, salesTask.Subject);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, salesTask.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, salesTask.Style);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, salesTask.CreatorTypeID);

                    // Nothing is read back, so the method gives the caller no sign of whether a
                    // row matched.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 改变销售机会当前状态
        /// </summary>
        /// <param name="typeId">销售机会ID</param>
        /// <param name="SaleTaskState">销售机会谈判状态</param>
        public void UpdateState(string typeId, int SaleTaskState)
        {
            try
            {
                // The state is an int, so formatting it into the SQL text can only produce digits:
                // 3 gives Classification1=3. The task id stays a bound parameter. A typeId that
                // matches no row updates nothing and raises no error.
                string sqlCmd = string.Format
                    (@"update crm_salestask set Classification1={0} where typeId=@TypeID", SaleTaskState);

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 添加关联同事
        /// </summary>
        /// <param name="salesTaskTypeId">销售机会ID</param>
        /// <param name="assistorTypeID"></param>
        public void InsertSalesTaskRelationEmployee(string salesTaskTypeId, string assistorTypeID)
        {
            try
            {
                // The IF NOT EXISTS guard makes the insert idempotent. Calling twice with the same
                // task and assistor still leaves a single CRM_SalesAssistor row.
                string sqlStr = @"IF NOT EXISTS(SELECT 1 FROM CRM_SalesAssistor WHERE CoSalesTypeID=@SalesTaskTypeID AND AssistorTypeID=@AssistorTypeID)
                                    INSERT INTO CRM_SalesAssistor(CoSalesTypeID,AssistorTypeID)VALUES(@SalesTaskTypeID,@AssistorTypeID)";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@SalesTaskTypeID", DbType.String, salesTaskTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@AssistorTypeID", DbType.String, assistorTypeID.ReplaceSqlInjectChar());

                    // No result is returned, so the caller cannot tell whether the pair was new or
                    // already present.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询历史关联同事
        /// </summary>
        /// <param name="salesTaskTypeId">销售机会ID</param>
        public DataTable SelectSalesTaskAssistor(string salesTaskTypeId)
        {
            try
            {
                // Lists the colleagues linked to a task from CRM_SalesAssistor, named as TypeId
                // and Name. The inner join leaves out any link whose AssistorTypeID has no
                // CRM_Employee row.
                string sqlStr = "SELECT a.AssistorTypeID AS TypeId, b.Name " +
                                    "FROM  CRM_Employee b  " +
                                    "INNER JOIN  CRM_SalesAssistor a  " +
                                    "ON  b.TypeID = a.AssistorTypeID " +
                                    "WHERE a.CoSalesTypeID = @TypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, salesTaskTypeId.ReplaceSqlInjectChar());

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 删除关联员工
        /// </summary>
        /// <param name="salesTaskTypeId">销售机会ID</param>
        /// <param name="employeeTypeId">员工ID</param>
        public void DeleteSalesTaskRelationEmployee(string salesTaskTypeId, string employeeTypeId)
        {
            try
            {
                // Removes the link between one task and one colleague. No error is raised when the
                // pair does not exist.
                string sqlStr = "DELETE  FROM CRM_SalesAssistor WHERE CoSalesTypeID = @SalesTaskTypeId AND AssistorTypeID=@AssistorTypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@SalesTaskTypeId", DbType.String, salesTaskTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@AssistorTypeID", DbType.String, employeeTypeId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除关联员工
        /// </summary>
        /// <param name="salesTaskTypeId">销售机会ID</param>
        public void DeleteSalesTaskRelationEmployee(string salesTaskTypeId)
        {
            try
            {
                // This overload removes every colleague link of the task in one statement, for
                // example before the links are written again.
                string sqlStr = "DELETE  FROM CRM_SalesAssistor WHERE CoSalesTypeID=@SalesTaskTypeId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@SalesTaskTypeId", DbType.String, salesTaskTypeId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取销售机会详细
        /// </summary>
        /// <param name="salesTaskTypeId">销售机会ID</param>
        public DataTable SelectSalesTaskDetail(string salesTaskTypeId)
        {
            try
            {
                // Builds the full detail row of one task. It brings in the creator, executor and
                // both assistor names, the customer, the stage data, and names for style,
                // classification and department. Every join is a LEFT JOIN, so a missing related
                // row gives NULL or the ISNULL defaults instead of dropping the task: '' for
                // names, 0 for register sums, and -1 for Coef when no status matches.
                string sqlStr = @"SELECT r.VirtualProfit,r.qty,a.*,b.[Name] AS [CreatorName],ISNULL(e.[Name],'') AS [ExcutorName],
					    ISNULL(f.[Name],'') AS [Assistor1Name],ISNULL(g.[Name],'') AS [Assistor2Name],ISNULL(h.[TypeID],'') AS [LinkManTypeID],
					    c.[Name] AS [InterunitName],c.[TypeID] AS [InterunitTypeID],ISNULL(d.[Coef],-1) AS [Coef],d.[Bonus],d.[CoSalesTaskStyleTypeID],d.[Description] AS [StatusName],
					    isnull(h.[OfficePhone],'') AS [LinkManOfficePhone],isnull(h.[MobilePhone],'') AS [LinkManMobilePhone],isnull(h.[OfficeEmail],'') AS [LinkManOfficeEmail],ISNULL(i.[Sum],'0') AS [SalesRegisterSum],ISNULL(i.[PayMoney],'0') AS [SalesRegisterPayMoney],ISNULL(i.[ArMoney],'0') AS [SalesRegisterArMoney],
                        ISNULL(o.Name,'') AS StyleName,ISNULL(p.Name,'') AS Classification1Name,ISNULL(q.Name,'') AS DepartmentName
					    FROM [CRM_SalesTask] AS a
					    LEFT JOIN [CRM_Employee] AS b ON a.[CreatorTypeID] = b.[TypeID]
					    LEFT JOIN [CRM_Interunit] AS c ON a.[InterunitTypeID] = c.[TypeID]
					    LEFT JOIN [CRM_SalesStatus] AS d ON a.[StatusID] = d.[ID] AND d.[CoSalesTaskStyleTypeID]=a.[Style]
					    LEFT JOIN [CRM_Employee] AS e ON a.[ExcutorTypeID] = e.[TypeID]
					    LEFT JOIN [CRM_Employee] AS f ON a.[Assistor1TypeID] = f.[TypeID]
					    LEFT JOIN [CRM_Employee] AS g ON a.[Assistor2TypeID] = g.[TypeID]
					    LEFT JOIN [CRM_LinkMan] AS h ON a.[Field1] = h.[Name] AND c.[TypeID] = h.[InterunitTypeID]
					    LEFT JOIN [CRM_SalesRegister] AS i ON a.[Field2] = i.[TypeID]
                        LEFT JOIN [CRM_SalesTaskStyle] AS o ON a.Style = o.TypeID
                        LEFT JOIN [CRM_SalesTaskClassification1] AS p ON a.Classification1 = p.ID
                        LEFT JOIN [CRM_Department] AS q ON a.Department = q.TypeID
                        LEFT JOIN vwCRM_SaleTaskDetail AS R ON R.TYPEID=A.TYPEID
					    WHERE a.[TypeID]=@TypeID";
                // The status join needs both the status id and the task's Style to match, so the
                // same StatusID under another style yields no status columns. The contact is
                // matched by a.Field1 against a contact name within the same customer. If several
                // contacts of that customer share the name, the task appears once per match.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, salesTaskTypeId.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除销售机会
        /// </summary>
        /// <param name="typeId">销售机会ID</param>
        public void DeleteSalesTask(string typeId)
        {
            try
            {
                // A single batch removes the task and everything keyed to its TypeID. That covers
                // the custom-table links under CoObject 'SaleTask', stage details, progress
                // records, colleague links, comments, competitors, demands, SWOT rows, and both
                // message tables. The statements run one after another in a single round trip.
                string sqlStr = @"DELETE FROM CRM_CustomTableCoObject WHERE CoObject = 'SaleTask' And CoObjectTypeID = @TypeID;
                                DELETE FROM [CRM_SalesTask] WHERE [TypeID] = @TypeID;
                                DELETE FROM [CRM_SalesTaskDetail] WHERE [SalesTaskTypeID] = @TypeID;
                                DELETE FROM [CRM_SaleTaskRecord] WHERE [CoSaleTaskTypeID] = @TypeID;
                                DELETE FROM  CRM_SalesAssistor where CoSalesTypeID = @TypeID;
                                DELETE CRM_SalesTaskPostile WHERE SalesTaskTypeID = @TypeID
                                DELETE CRM_SalesTaskCommerce WHERE CoSalesTaskTypeID = @TypeID
                                DELETE CRM_SalesTaskComplete WHERE CoSalesTaskTypeID = @TypeID
                                DELETE CRM_SalesTaskDemand WHERE CoSalesTaskTypeID = @TypeID
                                DELETE CRM_SalesTaskGeneral WHERE CoSalesTaskTypeID = @TypeID
                                DELETE FROM CRM_Message WHERE SourceTypeID=@TypeID And Source=@source--删除消息
                                DELETE FROM CRM_MessageNoRead WHERE SourceTypeID=@TypeID and Source=@source--删除消息
                            ";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // A single @TypeID value serves every statement in the batch.
                    DbInstance.AddInParameter(sqlCommand, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                    // @source is the text of MessageSourceType.CoSaleTask. Only messages from this
                    // source are deleted, not other messages that happen to carry the same
                    // SourceTypeID.
                    DbInstance.AddInParameter(sqlCommand, "@source", DbType.String, MessageSourceType.CoSaleTask.ToString());
                    DbInstance.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 销售任务附言业务
        /// <summary>
        /// 添加销售机会附言
        /// </summary>
        /// <param name="commentInfo"></param>
        public void InsertSalesTaskComment(CommentInfo commentInfo)
        {
            try
            {
                // CreateDate comes from the server's GETDATE(), not from the caller, so comment
                // times follow the database clock.
                string sqlStr = @"INSERT INTO CRM_SalesTaskPostile(SalesTaskTypeID,CreatorTypeID,[Description],CreateDate) VALUES (@SalesTaskTypeID,@CreatorTypeID,@Description,GETDATE())";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // The comment's TypeID is stored as SalesTaskTypeID, so it names the task the
                    // comment belongs to, not the comment itself.
                    DbInstance.AddInParameter(dbCommand, "@SalesTaskTypeID", DbType.String, commentInfo.TypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, commentInfo.Content.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, commentInfo.CreatorTypeID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 查询销售机会附言
        /// </summary>
        /// <param name="salesTaskTypeID">销售机会ID</param>
        /// <returns></returns>
        public DataTable SelectSalesTaskPostilList(string salesTaskTypeID)
        {
            try
            {
                // Comments are returned newest first. The LEFT JOIN keeps comments whose author is
                // gone, with Name and Duty left NULL.
                string sqlStr = @"SELECT a.*,b.[Name],b.[Duty] FROM CRM_SalesTaskPostile AS a LEFT JOIN CRM_Employee AS b ON a.CreatorTypeID=b.TypeID WHERE a.SalesTaskTypeID=@TypeID order by a.CreateDate desc";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, salesTaskTypeID.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 删除销售机会附言
        /// </summary>
        /// <param name="id">销售机会附言ID</param>
        public void DeleteSalesTaskPostil(int id)
        {
            try
            {
                // Deletes a single comment by its numeric ID. When no row has that ID, nothing
                // changes and no error is raised.
                string sqlStr = @"DELETE FROM CRM_SalesTaskPostile WHERE ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 销售指标业务
        /// <summary>
        /// 查询销售指标
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectSalesTargetList(SalesTargetFilter filter)
        {
            #region 存储过程定义
            /*
             @dtmStartDate -- 开始日期
             @chvDepartment -- 部门
             @chvCreatorTypeID -- 创建人
             @dtmEndDate -- 结束日期
             @chvTaskStyle -- 销售风格 
             @chvEmployeeTypeID -- 员工
            */
            #endregion
            try
            {
                // Passes the filter fields to spCRM_SalesTaskPlanList as they stand and returns
                // its first table. Unlike the task lists, the current user is not added here; the
                // employee comes from the filter.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskPlanList"))
                {
                    // The start and end dates are bound as DateTime values, not as strings.
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, filter.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@chvTaskStyle", DbType.String, filter.TaskStyle);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 添加销售指标
        /// </summary>
        /// <param name="salesTarget"></param>
        public void InsertSalesTarget(SalesTargetInfo salesTarget)
        {
            try
            {
                // Inserts one target row with its period fields Nian, Ji, Yue and Zhou, the three
                // target levels and the date range. The insert does not check for duplicates;
                // CheckSalesTargetIsExist performs that lookup separately.
                string sqlStr = @"INSERT INTO CRM_SalesTarget ([CreatorTypeID],[Flag],[Nian],[Ji],[Yue],[Zhou],[Subject],[Lowtarget],[Target],[HighTarget],[StartDate],[EndDate])VALUES(
                                @CreatorTypeID,@Flag,@Nian,@Ji,@Yue,@Zhou,@Subject,@Lowtarget,@Target,@HighTarget,@StartDate,@EndDate)";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, salesTarget.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, salesTarget.Flag);
                    DbInstance.AddInParameter(dbCommand, "@Nian", DbType.Int32, salesTarget.Nian);
                    DbInstance.AddInParameter(dbCommand, "@Ji", DbType.Int32, salesTarget.Ji);
                    DbInstance.AddInParameter(dbCommand, "@Yue", DbType.Int32, salesTarget.Yue);
                    DbInstance.AddInParameter(dbCommand, "@Zhou", DbType.Int32, salesTarget.Zhou);
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, salesTarget.Subject);
                    DbInstance.AddInParameter(dbCommand, "@Lowtarget", DbType.Decimal, salesTarget.Lowtarget);
                    DbInstance.AddInParameter(dbCommand, "@Target", DbType.Decimal, salesTarget.Target);
                    DbInstance.AddInParameter(dbCommand, "@HighTarget", DbType.Decimal, salesTarget.HighTarget);
                    DbInstance.AddInParameter(dbCommand, "@StartDate", DbType.DateTime, salesTarget.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@EndDate", DbType.DateTime, salesTarget.EndDate);
                    // Nothing is read back, so the new row's ID is not returned to the caller.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新销售指标
        /// </summary>
        /// <param name="salesTarget"></param>
        public void UpdateSalesTarget(SalesTargetInfo salesTarget)
        {
            try
            {
                // Only the three amount columns change. The creator, Flag, period fields and dates
                // keep their stored values.
                string sqlStr = @"UPDATE CRM_SalesTarget SET Lowtarget=@Lowtarget,Target=@Target,HighTarget=@HighTarget WHERE ID=@ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@Lowtarget", DbType.Decimal, salesTarget.Lowtarget);
                    DbInstance.AddInParameter(dbCommand, "@Target", DbType.Decimal, salesTarget.Target);
                    DbInstance.AddInParameter(dbCommand, "@HighTarget", DbType.Decimal, salesTarget.HighTarget);
                    // The row is chosen by salesTarget.id, so the caller must have loaded it
                    // first.
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, salesTarget.id);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除销售指标
        /// </summary>
        /// <param name="lst"></param>
        public void DeleteSalesTarget(List<int> lst)
        {
            try
            {
                // Ids are written as quoted text: [3, 7] gives ID IN ('3','7'). Because they are
                // ints, the text holds only digits and minus signs.
                string sqlStr = "DELETE FROM CRM_SalesTarget WHERE ID IN ('" + string.Join<int>("','", lst) + "')";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 检查销售指标是否存在
        /// </summary>
        /// <param name="salesTarget"></param>
        /// <returns></returns>
        public DataTable CheckSalesTargetIsExist(SalesTargetInfo salesTarget)
        {
            try
            {
                // Matches rows by creator, Flag, and the same calendar day for both start and end.
                // DATEDIFF(d, ...) = 0 ignores the time of day, so 09:00 and 17:00 on one day
                // count as equal.
                string sqlStr = @"SELECT * FROM CRM_SalesTarget WHERE CreatorTypeID = @CreatorTypeID and Flag=@Flag  AND 
                                DATEDIFF(d,@StartDate,[StartDate]) = 0 AND DATEDIFF(d,[EndDate],@EndDate) = 0";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // The creator is always the current user, not salesTarget.CreatorTypeID. A
                    // target created for someone else is therefore checked against the caller's
                    // own rows.
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, salesTarget.Flag);
                    DbInstance.AddInParameter(dbCommand, "@StartDate", DbType.DateTime, salesTarget.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@EndDate", DbType.DateTime, salesTarget.EndDate);

                    // Matching rows are returned rather than a flag; an empty table means no such
                    // target exists yet.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询销售指标详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectSalesTargetDetail(int id)
        {
            try
            {
                // Returns all columns of one target, or an empty table when the ID is unknown.
                string sqlStr = @"SELECT * FROM CRM_SalesTarget WHERE ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 销售任务进展业务
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="salesTaskTypeId">销售机会ID</param>
        /// <param name="styleTypeId">销售风格</param>
        public DataTable SelectSalesTaskRecordList(string salesTaskTypeId, string styleTypeId)
        {
            try
            {
                // Lists a task's progress records with the creator name and the status bonus and
                // description. The WHERE test on c.CoSalesTaskStyleTypeID also drops every record
                // whose status found no match. Only records whose status exists under styleTypeId,
                // which must also be the task's current Style, are returned, newest ID first.
                string sqlStr = @"SELECT a.*,b.[NAME] AS CreatorName,c.[Bonus],c.[Description] AS [StatusDescription],d.[StatusID] FROM CRM_SaleTaskRecord  AS a
				                LEFT JOIN CRM_Employee AS b ON a.[CreatorTypeID] = b.[TypeID]
				                LEFT JOIN CRM_SalesTask AS d ON a.[CoSaleTaskTypeID] = d.[TypeID]
				                LEFT JOIN CRM_SalesStatus AS c ON a.CoSaleTaskStatusID = c.ID AND c.[CoSalesTaskStyleTypeID]=d.[Style]
				                WHERE  a.CoSaleTaskTypeID = @TypeID AND c.[CoSalesTaskStyleTypeID] = @StyleTypeID Order By A.ID DESC";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, salesTaskTypeId);
                    // styleTypeId acts as a filter here, not just a label.
                    DbInstance.AddInParameter(dbCommand, "@StyleTypeID", DbType.String, styleTypeId);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询销售任务进展列表
        /// </summary>
        /// <param name="salesTaskTypeId"></param>
        /// <returns></returns>
        public DataTable SelectSalesTaskRecordList(string salesTaskTypeId)
        {
            try
            {
                // Unlike the overload above, this query has no joins and no style filter. It
                // returns every record of the task with raw columns only, newest ID first.
                string sqlStr = @"SELECT * FROM CRM_SaleTaskRecord WHERE CoSaleTaskTypeID = @TypeID ORDER BY ID DESC";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, salesTaskTypeId);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询销售任务进展记录
        /// </summary>
        /// <param name="id">记录ID</param>
        /// <returns></returns>
        public DataTable SelectSalesRecord(int id)
        {
            try
            {
                // Uses the same joins as the styled list, but selects one record by ID without a
                // style filter. A record whose status has no match still comes back, with NULL
                // bonus and description.
                string sqlStr = @"SELECT a.*,b.[NAME] AS CreatorName,c.[Bonus],c.[Description] AS [StatusDescription],d.[StatusID] FROM CRM_SaleTaskRecord  AS a
				                LEFT JOIN CRM_Employee AS b ON a.[CreatorTypeID] = b.[TypeID]
				                LEFT JOIN CRM_SalesTask AS d ON a.[CoSaleTaskTypeID] = d.[TypeID]
				                LEFT JOIN CRM_SalesStatus AS c ON a.CoSaleTaskStatusID = c.ID AND c.[CoSalesTaskStyleTypeID]=d.[Style] WHERE a.ID=@id";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, id);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 销售任务转公海业务
        /// <summary>
        /// 查询销售任务公海列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public DataTable SelectSalesTaskTransferList(SalesTaskTransferFilter filter, int pageIndex, int pageSize, out int totalCount)
        {
            #region 存储过程定义
            /*
             * @dtmEndDate -- 截止日期
             * @IntStatusChooseType -- 状态选择项
             * @chvDepartment -- 所属部门
             * @dtmStartDate -- 开始日期
             * @chvSortField -- 排序字段
             * @IntStatusID -- 阶段状态
             * @numUpperSum -- 预计销售金额最大值
             * @chvKeywords -- 关键字
             * @numLowerSum -- 预计销售金额最小值
             * @chvCreatorName -- 销售员
             * @chvEmployeeTypeID -- 员工TypeID
             * @ChvCommodityTypeID -- 意向产品ID
             * @SzInterunitTypeID -- 客户ID
             * @InterunitStyle -- 客户属性
             * @IntClassification1 -- 客户级别
             */
            #endregion

            try
            {
                // spCRM_SalesTaskOpList returns every matching row, and paging is then done in
                // memory below, so large results are transferred in full.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskOpList"))
                {
                    // Both dates are bound as DateTime values, while StatusID and
                    // IntClassification1 are bound as strings.
                    DbInstance.AddInParameter(dbCommand, "@dtmEndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(dbCommand, "@IntStatusChooseType", DbType.String, filter.StatusChooseType);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@dtmStartDate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(dbCommand, "@IntStatusID", DbType.String, filter.StatusID);
                    DbInstance.AddInParameter(dbCommand, "@numUpperSum", DbType.Decimal, filter.UpperSum);
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(dbCommand, "@numLowerSum", DbType.Decimal, filter.LowerSum);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ChvCommodityTypeID", DbType.String, filter.ChvCommodityTypeID);
                    DbInstance.AddInParameter(dbCommand, "@SzInterunitTypeID", DbType.String, filter.SzInterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@InterunitStyle", DbType.String, filter.InterunitStyle);
                    DbInstance.AddInParameter(dbCommand, "@IntClassification1", DbType.String, filter.IntClassification1);
                    DbInstance.AddInParameter(dbCommand, "@chvExcutorName", DbType.String, filter.chvExcutorName);
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.szStyle);

                    // The procedure's first table is taken as it stands before paging.
                    var dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // totalCount is the full row count before paging, which the caller uses for
                    // the page count.
                    totalCount = 0;

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        totalCount = dt.Rows.Count;
                        var count = dt.Rows.Count;
                        // pageIndex is 1-based. pageSize 10 and pageIndex 2 give firstRow 10 and
                        // endRow 19, which are the eleventh to twentieth rows. A pageIndex of 0 or
                        // less makes endRow negative, so the loop stops at once and an empty page
                        // is returned while totalCount still holds the full count.
                        var firstRow = pageSize * (pageIndex - 1);
                        var endRow = (pageSize * pageIndex) - 1;

                        // Clone copies the columns only. ImportRow then copies the values of each
                        // kept row, leaving the full table unchanged.
                        var dtClone = dt.Clone();

                        for (int i = 0; i < count; i++)
                        {
                            if (i >= firstRow && i <= endRow)
                            {
                                dtClone.ImportRow(dt.Rows[i]);
                            }
                            else if ( i > endRow)
                            {
                                // Rows after the page are not needed, so the loop stops as soon as
                                // it passes endRow.
                                break;
                            }
                        }
                        // The page is returned as a new table with the same schema; a page past
                        // the end is empty.
                        return dtClone;
                    }
                    // With no rows, the empty table itself is returned and totalCount stays 0.
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 销售任务转公海日志目录
        /// </summary>
        /// <param name="transfer"></param>
        public void InsertSaletaskMoveLog(SalesTaskTransferLogInfo transfer)
        {
            try
            {
                // Records one move of a business object between owners, executors and departments.
                // CoObject holds the object kind, and SelectSalesTaskMoveLogList reads back the
                // rows whose CoObject is 'SalesTask'.
                string sqlStr = @"INSERT INTO CRM_InterunitSaletaskMoveLog(CoObject,CoObjectTypeID,OldMasterTypeID,NewMasterTypeID,MoveOperator,Comment,OldExcutorTypeID,NewExcutorTypeID,NewDepartmentTypeID,OldDepartmentTypeID) VALUES
                                                                          (@CoObject,@CoObjectTypeID,@OldMasterTypeID,@NewMasterTypeID,@MoveOperator,@Comment,@OldExcutorTypeID,@NewExcutorTypeID,@NewDepartmentTypeID,@OldDepartmentTypeID)";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoObject", DbType.String, transfer.CoObject);
                    DbInstance.AddInParameter(dbCommand, "@CoObjectTypeID", DbType.String, transfer.CoObjectTypeID);
                    DbInstance.AddInParameter(dbCommand, "@OldMasterTypeID", DbType.String, transfer.OldMasterTypeID);
                    DbInstance.AddInParameter(dbCommand, "@NewMasterTypeID", DbType.String, transfer.NewMasterTypeID);
                    DbInstance.AddInParameter(dbCommand, "@MoveOperator", DbType.String, transfer.MoveOperator);
                    DbInstance.AddInParameter(dbCommand, "@Comment", DbType.String, transfer.Comment.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@OldExcutorTypeID", DbType.String, transfer.OldExcutorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@NewExcutorTypeID", DbType.String, transfer.NewExcutorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@NewDepartmentTypeID", DbType.String, transfer.NewDepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@OldDepartmentTypeID", DbType.String, transfer.OldDepartmentTypeID);

                    // MoveDateTime is not supplied here, although the log list below sorts by it.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 销售任务快速查询业务
        /// <summary>
        /// 查询销售任务列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataTable SelectSaleTaskQuickQueryList(SalesTaskQuickQueryFilter filter, int pageIndex, int pageSize)
        {
            #region 存储过程定义
            /*
            * @chvSortField -- 排序字段
            * @enddate -- 结束时间
            * @startdate -- 开始时间
            * @chvDepartment -- 部门
            * @Style -- 销售任务风格
            * @reporttype -- 查询标识
            * @chvEmployeeTypeID -- 用户TypeID
            * @lableid -- 销售行业
            * @chvPageNo  -- 页号
            * @pageSize -- 页大小
            */
            #endregion

            try
            {
                // spCRM_SalesTaskQuickQuery gets the sort field, the date range, department,
                // style, the reporttype flag, the current filter's employee and the lableid value,
                // and returns its first table.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskQuickQuery"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, filter.SortField);
                    DbInstance.AddInParameter(dbCommand, "@enddate", DbType.DateTime, filter.Enddate);
                    DbInstance.AddInParameter(dbCommand, "@startdate", DbType.DateTime, filter.Startdate);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@Style", DbType.String, filter.Style);
                    DbInstance.AddInParameter(dbCommand, "@reporttype", DbType.String, filter.Reporttype);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@lableid", DbType.String, filter.Lableid);
                    // The page number goes to @intPageNo and the page size to @pageSize; no paging
                    // is done in this method.
                    DbInstance.AddInParameter(dbCommand, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, pageSize);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取销售任务高级查询自定义字段
        /// </summary>
        /// <returns></returns>
        public DataSet SelectAdvancedFieldList()
        {
            try
            {
                // Two SELECT statements run in one command, so the DataSet holds two tables.
                // Tables[0] has the SalesTask system fields (isSysData = 1) except
                // TAG_SALESTASK_BONUS. Tables[1] has the custom fields (isSysData = 0) with their
                // ShowType. The inner join on tag name, object type and template leaves out any
                // custom field without a matching CRM_CustomConfig row. Both tables are ordered by
                // SortOrder.
                string cmdText = @"SELECT TagObjectName,
                                      TagObjectValue,
                                      CoTableField,
                                      isSysData
                                FROM CRM_ConstDefineCusSetting 
                                WHERE CoObject = 'SalesTask' 
                                AND isSysData = 1 AND TagObjectName<>'TAG_SALESTASK_BONUS' 
                                order BY  SortOrder ASC;

                                SELECT  d.TagObjectValue ,
                                        d.TagObjectName ,
                                        d.CoTableField,
                                        d.isSysData,
                                        c.ShowType
                                FROM    dbo.CRM_ConstDefineCusSetting d
                                        INNER JOIN dbo.CRM_CustomConfig c ON d.TagObjectName = c.TagObjectName
                                                                             AND d.CoObject = c.ConfigType
                                                                             AND d.CoTempletID = c.CoTempletID
                                WHERE   d.CoObject = 'SalesTask'
                                        AND d.isSysData = 0  
                                ORDER BY d.SortOrder ASC";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmdText))
                {
                    // The whole DataSet is returned, so callers depend on the order of the two
                    // SELECTs.
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 销售任务详细界面最近改变Tab
        /// <summary>
        /// 获取最近改变数据
        /// </summary>
        /// <param name="typeId">销售任务ID</param>
        /// <param name="pageIndex">页号</param>
        /// <param name="pageSize">一页大小</param>
        /// <returns></returns>
        public DataTable SelectSalesTaskRecentChangeList(string typeId, int pageIndex, int pageSize)
        {
            try
            {
                // spCRM_SalesTaskCoDataList receives the current user, the task id and the page
                // settings, and returns one page of changes.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskCoDataList"))
                {
                    // The current user's TypeID is bound, so the result can differ by viewer.
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@PageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询销售任务转移记录列表
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public DataTable SelectSalesTaskMoveLogList(string typeId, int pageIndex, int pageSize, out int totalCount)
        {
            try
            {
                // The old and new master, executor, operator and department names come in through
                // LEFT JOINs, giving '' for any id that no longer resolves. Only rows with
                // CoObject 'SalesTask' are read, newest move first.
                string sqlStr = @"SELECT 
                                    a.[MoveDateTime],
                                    a.[Comment],
   				                    IsNull(b.[Name],'') AS OldCreatorName,
                                    IsNull(c.[Name],'') AS NewCreatorName,

				                    IsNull(e.[Name],'') AS OldExcutorName,
                                    IsNull(f.[Name],'') AS NewExcutorName,
                                    IsNull(d.[Name],'') AS MoveOperatorName,
                                    ISNULL(g.[Name], '') AS OldDepName ,
                                    ISNULL(h.[Name], '') AS NewDepName
 

                                FROM 
                                    CRM_InterunitSaleTaskMoveLog AS a 
                                    LEFT JOIN CRM_Employee AS b ON a.[OldMasterTypeID] = b.[TypeID]
                                    LEFT JOIN CRM_Employee AS c ON a.[NewMasterTypeID] = c.[TypeID]
                                    LEFT JOIN CRM_Employee AS e ON a.[OldExcutorTypeID] = e.[TypeID]
                                    LEFT JOIN CRM_Employee AS f ON a.[NewExcutorTypeID] = f.[TypeID]
                                    LEFT JOIN CRM_Employee AS d ON a.[MoveOperator] = d.[TypeID]


                                    LEFT JOIN CRM_Department AS g ON a.[OldDepartmentTypeID] = g.[TypeID]
                                    LEFT JOIN CRM_Department AS h ON a.[NewDepartmentTypeID] = h.[TypeID]

                                WHERE a.[CoObjectTypeID] = @CoObjectTypeID and CoObject='SalesTask' ORDER BY [MoveDateTime] desc";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoObjectTypeID", DbType.String, typeId.ReplaceSqlInjectChar());

                    // The query returns the task's whole log, and paging is applied below.
                    var dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Paging works as in SelectSalesTaskTransferList. With pageSize 15 and
                    // pageIndex 3, rows 30 to 44 are kept, and totalCount holds the full count.
                    totalCount = 0;

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        totalCount = dt.Rows.Count;
                        var count = dt.Rows.Count;
                        var firstRow = pageSize * (pageIndex - 1);
                        var endRow = (pageSize * pageIndex) - 1;

                        var dtClone = dt.Clone();

                        for (int i = 0; i < count; i++)
                        {
                            if (i >= firstRow && i <= endRow)
                            {
                                dtClone.ImportRow(dt.Rows[i]);
                            }
                            else if (i > endRow)
                            {
                                break;
                            }
                        }
                        return dtClone;
                    }
                    return dt;
                }
            }
            catch(CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 销售任务跟踪日志
        /// <summary>
        /// 添加销售任务进展
        /// </summary>
        /// <param name="processNoteInfo"></param>
        /// <returns>销售任务进展ID</returns>
        public int InsertSalesTaskProcessNote(SalesTaskProcessNoteInfo processNoteInfo)
        {
            try
            {
                // Runs two steps in order. First spCRM_SaleTaskRecordAdd stores the progress note
                // and returns its id. Then a separate UPDATE copies the stage, the stage date and
                // the final money onto the task. The two commands run one after the other without
                // a transaction in this method. If the UPDATE fails, the note already exists and
                // the caller still receives a ProgramException.
                int nid;
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SaleTaskRecordAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoSaleTaskTypeID", DbType.String, processNoteInfo.SaleTaskID);
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, processNoteInfo.Description);
                    // SaleTaskLevel is the stage status id. It is stored on the record here and,
                    // in the UPDATE below, as the task's StatusID.
                    DbInstance.AddInParameter(dbCommand, "@CoSaleTaskStatusID", DbType.Int32, processNoteInfo.SaleTaskLevel);
                    DbInstance.AddInParameter(dbCommand, "@insertdate", DbType.String, processNoteInfo.SaleTaskLevelModifDate);
                    // The new note id comes back through this output parameter.
                    DbInstance.AddOutParameter(dbCommand, "@SaleTaskProcessNoteID", DbType.Int32, 32);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // Convert.ToInt32 turns the output into the returned id; a DBNull output would
                    // throw and be wrapped.
                    nid = System.Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@SaleTaskProcessNoteID"));

                    // LastMoney is kept only when the new stage equals
                    // SalesTaskStatus.FailFinished; any other stage stores 0. For example,
                    // FailFinished with LastMoney 500 stores 500, while any other level stores 0
                    // even if LastMoney was 500.
                    var lastMoney = processNoteInfo.SaleTaskLevel == (int)SalesTaskStatus.FailFinished ? processNoteInfo.LastMoney : 0;
                    // CompleteDate is overwritten with the stage change date on every call,
                    // whatever the new stage is.
                    const string sqlStr = @"UPDATE [CRM_SalesTask] SET [CompleteDate] = @date,[LastMoney] = @LastMoney,[StatusID] = @statusId WHERE [TypeID] = @salesTaskTypeId";
                    using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlStr))
                    {
                        DbInstance.AddInParameter(sqlCommand, "@date", DbType.DateTime, processNoteInfo.SaleTaskLevelModifDate);
                        // A null LastMoney is also stored as 0.
                        DbInstance.AddInParameter(sqlCommand, "@LastMoney", DbType.Decimal, lastMoney.HasValue ? lastMoney : 0);
                        DbInstance.AddInParameter(sqlCommand, "@statusId", DbType.String, processNoteInfo.SaleTaskLevel);
                        DbInstance.AddInParameter(sqlCommand, "@salesTaskTypeId", DbType.Int32, processNoteInfo.SaleTaskID);
                        DbInstance.ExecuteNonQuery(sqlCommand);
                    }
                }

                // The id of the new note is returned, not the id of the task.
                return nid;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除销售机会进展
        /// </summary>
        /// <param name="ids">要删除的ID列表</param>
        public void DeleteSaleTaskRecord(List<int> ids)
        {
            try
            {
                // Ids are joined as bare numbers: [4, 9] gives ID IN (4,9). The list needs at
                // least one id. An empty list yields IN (), which the server rejects, and the
                // error surfaces as a ProgramException.
                string sqlStr = @"DELETE FROM CRM_SaleTaskRecord WHERE ID IN (" + string.Join<int>(",", ids) + ")";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 销售竞争者业务
        /// <summary>
        /// 获取销售任务竞争者列表
        /// </summary>
        /// <param name="salesTaskTypeID">销售任务ID</param>
        /// <returns></returns>
        public DataTable SelectCorrivalList(string salesTaskTypeID)
        {
            try
            {
                // Lists a task's competitors with their id, subject, creation date and creator
                // name, newest id first. The LEFT JOIN keeps rows whose creator is gone.
                string sqlStr = @"
                        SELECT  a.[ID],
                                a.[Subject],a.[CreateDate],
                                b.[Name] as CreatorName 
                        FROM    CRM_SalesTaskComplete AS a 
                                LEFT JOIN CRM_Employee as b on a.CreatorTypeID = b.TypeID 
                        WHERE   CoSalesTaskTypeID= @SalesTaskTypeID ORDER BY a.ID DESC";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@SalesTaskTypeID", DbType.String, salesTaskTypeID.ReplaceSqlInjectChar());

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 添加竞争对手
        /// </summary>
        /// <param name="corrivalInfo"></param>
        /// <returns></returns>
        public int InsertCoCorrival(SalesTaskCorrivalInfo corrivalInfo)
        {
            try
            {
                // Inserts one competitor row with ModifyDate set by GETDATE(). In the same batch,
                // @@IDENTITY is stored in the output parameter @ID, which becomes the method's
                // return value.
                string sqlStr = @"
                                INSERT INTO CRM_SalesTaskComplete 
	                                ([CoSalesTaskTypeID],
	                                [Subject],
	                                [Content],
	                                [SolveDescription],
	                                [CreatorTypeID],
	                                [ModifyDate]) 
                                VALUES(
	                                @CoSalesTaskTypeID,
	                                @Subject,
	                                @Content,
	                                @SolveDescription,
	                                @CreatorTypeID,
	                                GETDATE())

                                SET @ID = @@IDENTITY";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // MainObjectId is the owning task's TypeID. The creator is always the current
                    // user, whatever the info object holds.
                    DbInstance.AddInParameter(dbCommand, "@CoSalesTaskTypeID", DbType.String, corrivalInfo.MainObjectId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, corrivalInfo.Subject.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@Content", DbType.String, corrivalInfo.Content.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@SolveDescription", DbType.String, corrivalInfo.SolveDescription.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddOutParameter(dbCommand, "@ID", DbType.Int32, 14);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // Convert.ToInt32 reads the identity back once ExecuteNonQuery has finished.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新竞争对手信息
        /// </summary>
        /// <param name="corrivalInfo"></param>
        public void UpdateCoCorrival(SalesTaskCorrivalInfo corrivalInfo)
        {
            // Only the subject, content and solve description change; the creator, task link and
            // ModifyDate keep their stored values.
            string sqlStr = @"
                UPDATE 
                    CRM_SalesTaskComplete
                       SET Subject=@Subject,
                       Content=@Content,
                       SolveDescription=@SolveDescription
                WHERE
                       ID=@ID";
            // This method has no try block, so failures reach the caller as raw exceptions and are
            // not logged here, unlike the other members.
            using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
            {
                DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, corrivalInfo.Subject.ReplaceSqlInjectChar());
                DbInstance.AddInParameter(dbCommand, "@Content", DbType.String, corrivalInfo.Content.ReplaceSqlInjectChar());
                DbInstance.AddInParameter(dbCommand, "@SolveDescription", DbType.String, corrivalInfo.SolveDescription.ReplaceSqlInjectChar());
                DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, corrivalInfo.ID);

                DbInstance.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// 获取竞争对手简略信息
        /// </summary>
        /// <param name="id">竞争对手ID</param>
        /// <returns></returns>
        public DataTable GetCoCorrivalDetails(int id)
        {
            try
            {
                // Returns all columns of one competitor, or an empty table when the ID is unknown.
                string sqlStr = @"SELECT * FROM CRM_SalesTaskComplete WHERE ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除竞争对手
        /// </summary>
        /// <param name="ids">要删除的IDs</param>
        public void DeleteCorrival(List<int> ids)
        {
            try
            {
                // Uses the same bare-number IN list as DeleteSaleTaskRecord, so it too needs at
                // least one id.
                string sqlStr = @"DELETE FROM CRM_SalesTaskComplete WHERE ID IN (" + string.Join<int>(",", ids) + ")";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取风格名称
        /// </summary>
        /// <param name="styleTypeId">风格TypeId</param>
        /// <returns></returns>
        public string SelectStyleName(string styleTypeId)
        {
            try
            {
                // Returns the Name of one style. When no style has the id, ExecuteScalar returns
                // null, the ToString call throws, and the caller receives a ProgramException. A
                // NULL Name comes back as an empty string.
                string sqlStr = @"
                        SELECT  Name
                        FROM    CRM_SalesTaskstyle  
                        WHERE   TypeID= @StyleTypeId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@StyleTypeId", DbType.String, styleTypeId.ReplaceSqlInjectChar());

                    return DbInstance.ExecuteScalar(dbCommand).ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 现状分析业务
        /// <summary>
        /// 查询现状分析列表
        /// </summary>
        /// <param name="salesTaskTypeID">销售机会ID</param>
        /// <returns></returns>
        public DataTable SelectDemandList(string salesTaskTypeID)
        {
            try
            {
                // Demands are listed the same way as competitors, from CRM_SalesTaskDemand, newest
                // id first.
                string sqlStr = @"
                        SELECT  a.[ID],
                                a.[Subject],a.[CreateDate],
                                b.[Name] as CreatorName 
                        FROM    CRM_SalesTaskDemand AS a 
                                LEFT JOIN CRM_Employee as b on a.CreatorTypeID = b.TypeID 
                        WHERE   CoSalesTaskTypeID= @SalesTaskTypeID ORDER BY a.ID DESC";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@SalesTaskTypeID", DbType.String, salesTaskTypeID.ReplaceSqlInjectChar());

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 添加需求
        /// </summary>
        /// <param name="demandInfo"></param>
        /// <returns></returns>
        public int InsertDemand(SalesTaskDemandInfo demandInfo)
        {
            try
            {
                // Same insert pattern as InsertCoCorrival: ModifyDate comes from GETDATE(), and
                // the new identity is returned through @ID.
                string sqlStr = @"
                                INSERT INTO CRM_SalesTaskDemand
	                                ([CoSalesTaskTypeID],
	                                [Subject],
	                                [Content],
	                                [SolveDescription],
	                                [CreatorTypeID],
	                                [ModifyDate]) 
                                VALUES(
	                                @CoSalesTaskTypeID,
	                                @Subject,
	                                @Content,
	                                @SolveDescription,
	                                @CreatorTypeID,
	                                GETDATE())

                                SET @ID = @@IDENTITY";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // MainObjectId names the owning task, and the creator is the current user.
                    DbInstance.AddInParameter(dbCommand, "@CoSalesTaskTypeID", DbType.String, demandInfo.MainObjectId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, demandInfo.Subject.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@Content", DbType.String, demandInfo.Content.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@SolveDescription", DbType.String, demandInfo.SolveDescription.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddOutParameter(dbCommand, "@ID", DbType.Int32, 14);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新需求
        /// </summary>
        /// <param name="demandInfo"></param>
        public void UpdateDemand(SalesTaskDemandInfo demandInfo)
        {
            // Replaces only the subject, content and solve description of one demand. Like
            // UpdateCoCorrival, it has no try block, so failures propagate unlogged.
            string sqlStr = @"
                UPDATE 
                    CRM_SalesTaskDemand
                       SET Subject=@Subject,
                       Content=@Content,
                       SolveDescription=@SolveDescription
                WHERE
                       ID=@ID";
            using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
            {
                DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, demandInfo.Subject.ReplaceSqlInjectChar());
                DbInstance.AddInParameter(dbCommand, "@Content", DbType.String, demandInfo.Content.ReplaceSqlInjectChar());
                DbInstance.AddInParameter(dbCommand, "@SolveDescription", DbType.String, demandInfo.SolveDescription.ReplaceSqlInjectChar());
                DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, demandInfo.ID);

                DbInstance.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// 获取需求详细
        /// </summary>
        /// <param name="id">需求ID</param>
        /// <returns></returns>
        public DataTable GetDemandDetails(int id)
        {
            try
            {
                // Returns all columns of one demand, or an empty table when the ID is unknown.
                string sqlStr = @"SELECT * FROM CRM_SalesTaskDemand WHERE ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除需求
        /// </summary>
        /// <param name="ids">要删除的IDs</param>
        public void DeleteDemand(List<int> ids)
        {
            try
            {
                // Needs at least one id, for the same IN () reason as the other bulk deletes.
                string sqlStr = @"DELETE FROM CRM_SalesTaskDemand WHERE ID IN (" + string.Join<int>(",", ids) + ")";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region SWOT分析业务
        /// <summary>
        /// 查询SWOT分析列表
        /// </summary>
        /// <param name="salesTaskTypeID">销售机会ID</param>
        /// <returns></returns>
        public DataTable SelectSWOTAnalyzeList(string salesTaskTypeID)
        {
            try
            {
                // SWOT analyses are listed from CRM_salestaskGeneral in the same shape as
                // competitors and demands.
                string sqlStr = @"
                        SELECT  a.[ID],
                                a.[Subject],a.[CreateDate],
                                b.[Name] as CreatorName 
                        FROM    CRM_salestaskGeneral AS a 
                                LEFT JOIN CRM_Employee as b on a.CreatorTypeID = b.TypeID 
                        WHERE   CoSalesTaskTypeID= @SalesTaskTypeID ORDER BY a.ID DESC";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@SalesTaskTypeID", DbType.String, salesTaskTypeID.ReplaceSqlInjectChar());

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 添加SWOT分析
        /// </summary>
        /// <param name="SWOTAnalyzefo"></param>
        /// <returns></returns>
        public int InsertSWOTAnalyze(SalesTaskSWOTAnalyzeInfo SWOTAnalyzefo)
        {
            #region 存储过程定义
            /*
             * @chvSalesTaskTypeID
               @chvSubject
               @chvSWOT1
               @chvSWOT2
               @chvSWOT3
               @chvSWOT4
               @chvSWOT_Note
               @chvCreatorTypeID
               @dtCreateDate
               @nID 
            */
            #endregion
            try
            {
                // spCRM_SalesTaskGeneralAdd stores the subject, the four SWOT texts and the note,
                // with the current user as creator.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskGeneralAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvSalesTaskTypeID", DbType.String, SWOTAnalyzefo.MainObjectId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, SWOTAnalyzefo.Subject.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT1", DbType.String, SWOTAnalyzefo.SWOT1.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT2", DbType.String, SWOTAnalyzefo.SWOT2.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT3", DbType.String, SWOTAnalyzefo.SWOT3.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT4", DbType.String, SWOTAnalyzefo.SWOT4.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT_Note", DbType.String, SWOTAnalyzefo.SWOT_Note.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // The creation time comes from DateTime.Now on the application server, not
                    // from the database clock used by GETDATE() in the comment and competitor
                    // inserts.
                    DbInstance.AddInParameter(dbCommand, "@dtCreateDate", DbType.DateTime, DateTime.Now);
                    // @nID is the output carrying the new row's id, read back after execution.
                    DbInstance.AddOutParameter(dbCommand, "@nID", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@nID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新SWOT分析
        /// </summary>
        /// <param name="SWOTAnalyzefo"></param>
        public void UpdateSWOTAnalyze(SalesTaskSWOTAnalyzeInfo SWOTAnalyzefo)
        {
            try
            {
                // spCRM_SalesTaskGeneralEdit replaces the subject, the four SWOT texts and the
                // note. The creator and creation date are not sent, so they keep their stored
                // values.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskGeneralEdit"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, SWOTAnalyzefo.Subject.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT1", DbType.String, SWOTAnalyzefo.SWOT1.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT2", DbType.String, SWOTAnalyzefo.SWOT2.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT3", DbType.String, SWOTAnalyzefo.SWOT3.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT4", DbType.String, SWOTAnalyzefo.SWOT4.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSWOT_Note", DbType.String, SWOTAnalyzefo.SWOT_Note.ReplaceSqlInjectChar());
                    // The row to change is chosen by the analysis ID.
                    DbInstance.AddInParameter(dbCommand, "@nID", DbType.Int32, SWOTAnalyzefo.ID);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取SWOT分析详细
        /// </summary>
        /// <param name="id">SWOT分析ID</param>
        /// <returns></returns>
        public DataTable GetSWOTAnalyzeDetails(int id)
        {
            try
            {
                // Adds the creator's name to one analysis. The LEFT JOIN keeps the row even when
                // the creator no longer exists.
                string sqlStr = @"SELECT a.*,b.[Name] as CreatorName FROM CRM_salestaskGeneral a LEFT JOIN CRM_Employee AS b ON a.CreatorTypeID = b.TypeID WHERE a.ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除SWOT分析
        /// </summary>
        /// <param name="ids">要删除的IDs</param>
        public void DeleteSWOTAnalyze(List<int> ids)
        {
            try
            {
                // Needs at least one id, like the other bulk deletes.
                string sqlStr = @"DELETE FROM CRM_salestaskGeneral WHERE ID IN (" + string.Join<int>(",", ids) + ")";
                using (DbCommand sqlCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.ExecuteNonQuery(sqlCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        } 
        #endregion

        #region 销售机会列表界面读取销售机会协助记录SaleTaskPageCount
        /// <summary>
        /// 读取销售机会协助记录SaleTaskPageCount
        /// </summary>
        /// <returns></returns>
        public string SelectSalePageSize()
        {
            try
            {
                // Reads the current user's SaletaskPageCount setting from CRM_UserConfig.
                string sqlstr = "SELECT  Value FROM dbo.CRM_UserConfig WHERE ParamName='SaletaskPageCount' AND EmployeeTypeID=@chvEmployeeTypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlstr))
                {
                    // The parameter name is given without the @ prefix, although the text refers
                    // to @chvEmployeeTypeID.
                    DbInstance.AddInParameter(dbCommand, "chvEmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);

                    var result = DbInstance.ExecuteScalar(dbCommand);
                    // With no row, ExecuteScalar returns null and 15 is returned. A row whose
                    // Value is NULL returns an empty string, because DBNull prints as "". The
                    // result is text, and the caller has to parse it.
                    return result == null ? "15" : result.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        } 
        #endregion

        #region 销售机会授权界面读取进度条分析
        /// <summary>
        /// 读取进度条分析
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        public DataTable SelectBonusChanges(string typeid, DateTime? startdate, DateTime? enddate, int viewModel)
        {
            #region 存储过程定位
            /*
             * @TaskTypeId -- 销售任务ID
             * @StartDate -- 开始时间
             * @EndDate -- 结束时间
             * @viewModel -- 视图模式
             */
            #endregion
            try
            {
                // A start date is passed through ToMorning before binding; a null start is bound
                // as it is.
                if (startdate != null)
                {
                    startdate = ((DateTime)startdate).ToMorning();
                }
                if (enddate != null)
                {
                    // An end date is passed through ToLateNight before binding; a null end is
                    // bound as it is.
                    enddate = ((DateTime)enddate).ToLateNight();
                }

                // spCRM_SalesTaskBonusChanges gets the task id, the adjusted range and viewModel,
                // and returns its first table.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SalesTaskBonusChanges"))
                {
                    DbInstance.AddInParameter(dbCommand, "@TaskTypeId", DbType.String, typeid);
                    DbInstance.AddInParameter(dbCommand, "@StartDate", DbType.DateTime, startdate);
                    DbInstance.AddInParameter(dbCommand, "@EndDate", DbType.DateTime, enddate);
                    DbInstance.AddInParameter(dbCommand, "@viewModel", DbType.Int32, viewModel);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        } 
        #endregion

        #region 销售机会导出Excel
        /// <summary>
        /// 读取机会所属的客户
        /// </summary>
        /// <param name="TypeId"></param>
        /// <returns></returns>
        public string getSalesTaskInterunit(string TypeId)
        {
            // Returns the customer TypeID of one task.
            string sqlStr = @"SELECT InterunitTypeID FROM [CRM_SalesTask] WHERE [TypeID]=@TypeId";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, TypeId);
                    // If no task has this TypeId, ExecuteScalar returns null, ToString throws, and
                    // the caller receives a ProgramException. A NULL InterunitTypeID comes back as
                    // an empty string.
                    return DbInstance.ExecuteScalar(dbCommand).ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取销售任务总数
        /// </summary>
        /// <returns></returns>
        public int SelectSalesTaskTotal()
        {
            try
            {
                // Counts every row in crm_salestask, with no user, rights or filter restriction.
                string cmdText = "select count(*) from crm_salestask";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(cmdText))
                {
                    // Convert.ToInt32 turns the scalar COUNT(*) result into an int.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取近8次销售任务明细
        /// </summary>
        public DataTable SelectStatusListOf8WeeksByIds(string salestaskTypeIds)
        {

            try
            {
                // Builds the query text by hand. It selects stage-detail rows for the given tasks,
                // each with the Bonus of its status under the task's style as StatusBonus. The
                // inner joins drop detail rows whose task, or whose style-matched status, is
                // missing.
                string cmdText = @"select c.Bonus as StatusBonus,a.ID,a.SalesTaskTypeID,a.[Date],a.CreateDate,a.ModifyDate,a.CreatorTypeID,a.Description,a.StatusID,a.[Sum],a.Type 
                                from CRM_SalesTaskDetail a
                                inner JOIN CRM_SalesTask AS b ON a.SalesTaskTypeID = b.TypeID
                                inner JOIN CRM_SalesStatus AS c ON a.StatusID = c.ID and b.Style=c.CoSalesTaskStyleTypeID where ";
                // salestaskTypeIds is expected to be a comma-separated list of task TypeIDs.
                if (string.IsNullOrWhiteSpace(salestaskTypeIds))
                {
                    // With no ids, the always-false test 1=2 returns an empty table that still has
                    // the column layout.
                    cmdText += "1=2";
                }
                else
                {
                    // Quotes are doubled after ReplaceSqlInjectChar, so each id can sit safely
                    // inside a literal.
                    salestaskTypeIds = salestaskTypeIds.ReplaceSqlInjectChar().Replace("'", "''");
                    // One trailing comma is removed: T1,T2, becomes T1,T2. Only the last character
                    // is checked, so T1,T2,, keeps one comma and produces an empty id.
                    if (salestaskTypeIds.Substring(salestaskTypeIds.Length-1)==",")
                    {
                       salestaskTypeIds = salestaskTypeIds.Remove(salestaskTypeIds.Length-1);
                    }
                    // The whole list is first wrapped once in quotes: T1,T2 becomes 'T1,T2'.
                    salestaskTypeIds = "'" + salestaskTypeIds + "'";

                    // Each comma is then replaced by ',' with quotes around it, so 'T1,T2' becomes
                    // 'T1','T2'. A lone comma as input ends up as '', which matches no task.
                    salestaskTypeIds =salestaskTypeIds.Replace(",", "','");

                    // ORDER BY groups the rows by task id; the order within one task is not fixed
                    // by this query.
                    cmdText += "a.SalesTaskTypeID in (" + salestaskTypeIds + ") order by a.SalesTaskTypeID ";
                }

                // The text is executed with no parameters because the ids are already embedded in
                // it; no DbCommand is created or disposed here.
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion        
    }
}
