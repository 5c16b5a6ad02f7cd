/*
 * Reads and writes contact records that belong to business partners, kept in CRM_LinkMan, along
 * with each contact's work history in CRM_LinkManWork, through the DbInstance and Logger inherited
 * from CrmDalBase. Each public method builds either an inline SQL command or a stored-procedure
 * command, binds its inputs as parameters, executes it and returns a DataTable, DataRow, DataSet,
 * scalar or stored-procedure return code. Exceptions follow one shared pattern: CrmCustomException
 * is rethrown untouched, while DbException and any other exception are logged with a localized
 * prefix and rethrown as ProgramException with code -1. SelectExternalInfo is the one exception to
 * that pattern and returns null instead. The methods share no state of their own and can be called
 * in any order, though InsertLinkMan writes the new TypeID back into the object it is given, and
 * the filtered list query rewrites fields of the filter it receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using System.IO;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.FullSearch;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Configuration;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 往来单位dal
    /// </summary>
    public class LinkManManageDAL : CrmDalBase
    {
        #region 往来单位选择器需要的方法
        /// <summary>
        /// 查询当前用户负责的往来单位联系人数据列表 选择器特定数据查询
        /// </summary>
        /// <param name="usertypeid">当前用户</param>
        /// <returns></returns>
        public DataTable SelectLinkManList(string usertypeid, string interunitTypeID, int maxCount, bool isCheckRight = true)
        {
            // Asks the shared co-object loader for LinkMan rows whose parent Interunit object is
            // interunitTypeID, as seen by usertypeid, and passes isCheckRight through so the
            // caller decides whether the rights check applies. The fifth argument is the literal
            // 0.
            return new BasicObjectManagerDAL().SelectCoObjectListByObject(usertypeid, CrmBizObjectType.Interunit, interunitTypeID, CrmBizObjectType.LinkMan, 0, isCheckRight);
        }
        #endregion

        #region 获取当前往来单位的联系人列表
        /// <summary>
        /// 获取当前往来单位的联系人列表
        /// </summary>
        /// <param name="interunitTypeids">往来单位List</param>
        /// <returns></returns>
        public DataTable SelectLinkManList(List<string> interunitTypeids)
        {
            // Every method in this class wraps its body in the same three catch clauses, so a
            // caller only ever sees a CrmCustomException or a ProgramException.
            try
            {
                // The INNER JOIN to vwCRM_InterunitForLinkman drops any contact whose
                // InterunitTypeID has no row in that view. The LEFT JOIN keeps contacts that have
                // no classification and gives them a null Classification1Name. ISNULL turns a null
                // partner name into an empty string.
                string sql = @"SELECT  a.* ,
                                        ISNULL(b.Name, '') AS [InterunitName] ,
                                        c.Name AS Classification1Name
                                FROM    CRM_LinkMan AS a
                                        INNER JOIN vwCRM_InterunitForLinkman AS b ON a.InterunitTypeID = b.TypeID
                                        LEFT JOIN CRM_LinkManClassification1 AS C ON a.Classification1 = c.ID
                                
                                ";
                // With an empty list no WHERE clause is added, so every contact that survives the
                // join is returned. A null list throws inside the try block and comes back as a
                // ProgramException.
                if(interunitTypeids.Count>0)
                {
                    // Only placeholder names go into the SQL text, never the IDs themselves. For
                    // example, three IDs produce " WHERE a.InterunitTypeID IN (
                    // @InterunitTypeID0,@InterunitTypeID1,@InterunitTypeID2 )".
                    sql += string.Format(" WHERE   a.InterunitTypeID IN ( {0} )",string.Join(",", interunitTypeids.Select((id, index) => "@InterunitTypeID" + index).ToList()));
                }
                
                // ORDER BY has to be appended after the optional WHERE clause. Moving it earlier
                // would make the SQL invalid whenever a filter is present.
                sql += " ORDER BY a.InterunitTypeID ASC";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // This loop must use the same index-based names as the placeholder list built
                    // above. If the two disagree, SQL Server reports an undeclared or unsupplied
                    // parameter.
                    for (int i = 0; i < interunitTypeids.Count; i++)
                    {
                        DbInstance.AddInParameter(dbCommand, "@InterunitTypeID" + i, DbType.String, interunitTypeids[i]);
                    }

                    // Returns the single result table. An empty table means no contact matched.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw rethrows the original CrmCustomException with its stack trace, so
                // business errors reach the caller unwrapped.
                throw;
            }
            catch (DbException dbEx)
            {
                // The log line holds the localized data-access message followed by the full
                // exception text, including its stack trace.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // The caller receives only the database message, wrapped as ProgramException with
                // code -1.
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a null argument, is logged under the localized
                // unknown-error text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 获取往来单位联系人列表
        /// <summary>
        /// 获取往来单位联系人列表
        /// </summary>
        /// <param name="filter">查询过滤条件</param>
        /// <param name="pageIndex">页数</param>
        /// <param name="pageSize">每页条数</param>
        /// <param name="returnAll">是否返回所有数据</param>
        /// <returns></returns>
        public DataTable SelectLinkManList(string usertypeid, LinkManSearchFilter filter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // Collects one " AND ..." fragment for each usable advanced condition. The
                // concatenated text later becomes the @chvCustormCondition value, and it stays
                // empty when no condition qualifies.
                StringWriter strWhere = new StringWriter();

                // These defaults are written back into the caller's filter object, so the caller
                // sees the normalized values after the call.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                    filter.Keywords = string.Empty;

                // A blank employee filter falls back to the current user's TypeID.
                if (string.IsNullOrWhiteSpace(filter.EmployeeTypeID))
                    filter.EmployeeTypeID = usertypeid;

                // A blank delete flag defaults to "0".
                if (string.IsNullOrWhiteSpace(filter.DelFlag))
                    filter.DelFlag = "0";

                // A null condition list simply adds nothing to the custom WHERE text.
                if (filter.AdvancedConditionList != null)
                {
                    string fieldName = string.Empty;
                    string whereParam = string.Empty;

                    foreach (AdvancedQueryConditionInfo info in filter.AdvancedConditionList)
                    {
                        // A condition is used only when it has a field name, an operator and at
                        // least one of Value or MaxValue. Anything else is skipped silently and
                        // adds no fragment.
                        if (!string.IsNullOrWhiteSpace(info.FieldName) && !string.IsNullOrWhiteSpace(info.Condition) && (!string.IsNullOrWhiteSpace(info.Value) || !string.IsNullOrWhiteSpace(info.MaxValue)))
                        {
                            // Value and MaxValue pass through ReplaceSqlInjectChar, and the
                            // results are stored back on the condition objects, so the caller's
                            // list is changed too.
                            if (!string.IsNullOrWhiteSpace(info.Value)) info.Value = info.Value.ReplaceSqlInjectChar();
                            if (!string.IsNullOrWhiteSpace(info.MaxValue)) info.MaxValue = info.MaxValue.ReplaceSqlInjectChar();

                            // Cleared for each condition, so a fragment built for an earlier
                            // condition is never written twice.
                            whereParam = string.Empty;

                            // StyleName is the only field mapped to a different column, a.Style.
                            // Every other name is used as the column of alias a.
                            switch (info.FieldName)
                            {
                                case "StyleName":
                                    fieldName = "a.Style";
                                    break;
                                default:
                                    // For example, FieldName "Job" becomes " a.[Job]", with a
                                    // leading space that the operator fragments rely on.
                                    fieldName = string.Format(" a.{0}", QuoteColumnName(info.FieldName));
                                    break;
                            }

                            // Operator names are compared after ToLower, so "IN", "In" and "in"
                            // all take this branch.
                            if (info.Condition.ToLower() == "in")
                            {
                                // Each comma-separated piece is wrapped in single quotes. For
                                // example, Value "1,2" on field Job yields " AND  a.[Job] IN
                                // ('1','2')".
                                List<string> values = info.Value.Split(',').Select(str => "'" + str + "'").ToList();
                                whereParam = string.Format(" AND {0} IN ({1})", fieldName, string.Join(",", values));
                            }
                            else if (info.Condition.ToLower() == "notin")
                            {
                                // Same quoting as the IN branch. Value "1,2" yields " AND  a.[Job]
                                // NOT IN ('1','2')".
                                whereParam = string.Format(" AND {0} NOT IN ({1})", fieldName, string.Join(",", info.Value.Split(',').Select(str => "'" + str + "'").ToList()));
                            }
                            else if (info.Condition.ToLower() == "like")
                            {
                                // Produces a contains match, for example Value "abc" becomes " AND
                                // a.[Job] LIKE '%abc%'". The string.Join over a one-element array
                                // yields the value itself, and here it passes through
                                // ReplaceSqlInjectChar again.
                                whereParam = string.Format(" AND {0} LIKE '%{1}%'", fieldName, string.Join(",", new string[] { info.Value.ReplaceSqlInjectChar() }));
                            }
                            else if (info.Condition.ToLower() == "between")
                            {
                                // For date ranges the lower bound is moved back one day, then
                                // given the time ToLateNight produces, then formatted with
                                // ToCommonFormat. The lower edge therefore sits at ToLateNight of
                                // the day before the chosen day.
                                if (!string.IsNullOrWhiteSpace(info.Value) && info.DataType == FieldAbstractDataType.Date)
                                {
                                    info.Value = Convert.ToDateTime(info.Value).AddDays(-1).ToLateNight().ToCommonFormat();
                                }

                                if (!string.IsNullOrWhiteSpace(info.MaxValue) && info.DataType == FieldAbstractDataType.Date)
                                {
                                    // The upper date bound keeps its own day, at the time
                                    // ToLateNight gives it.
                                    info.MaxValue = Convert.ToDateTime(info.MaxValue).ToLateNight().ToCommonFormat();
                                }

                                if (!string.IsNullOrWhiteSpace(info.MaxValue) && info.DataType == FieldAbstractDataType.Number)
                                {
                                    // A numeric upper bound is rounded up, so "12.3" becomes "13"
                                    // while "12" stays "12". The lower bound is not rounded.
                                    info.MaxValue = Math.Ceiling(Convert.ToDouble(info.MaxValue)).ToString();
                                }

                                var field = "";
                                // Number fields are compared as DECIMAL. Every other data type,
                                // not only Date, takes the DATETIME branch.
                                if (info.DataType == FieldAbstractDataType.Number)
                                {
                                    // Rows whose text is not numeric become NULL in the comparison
                                    // and drop out, so a non-numeric stored value does not raise a
                                    // conversion error.
                                    field = string.Format("(CASE ISNUMERIC({0}) WHEN 1 THEN Convert(DECIMAL,{0}) ELSE NULL END )", fieldName, info.FieldName);
                                }
                                else
                                {
                                    // Rows whose text is not a valid date likewise become NULL and
                                    // are excluded rather than failing the whole query.
                                    field = string.Format("(CASE ISDATE({0}) WHEN 1 THEN Convert(DATETIME,{0}) ELSE NULL END )", fieldName, info.FieldName);
                                }

                                // With both bounds the range is inclusive at both ends. For
                                // example, Number field Price with Value "10" and MaxValue "12.3"
                                // gives " AND (CASE ISNUMERIC( a.[Price]) WHEN 1 THEN
                                // Convert(DECIMAL, a.[Price]) ELSE NULL END ) BETWEEN '10' AND
                                // '13'".
                                if (!string.IsNullOrWhiteSpace(info.Value) && !string.IsNullOrWhiteSpace(info.MaxValue))
                                {
                                    whereParam = string.Format(" AND {0} BETWEEN '{1}' AND '{2}'", field, info.Value, info.MaxValue);
                                }
                                else if (!string.IsNullOrWhiteSpace(info.Value))
                                {
                                    // Only a lower bound was supplied, so the comparison is an
                                    // open-ended >=.
                                    whereParam = string.Format(" AND {0} >= '{1}'", field, info.Value);
                                }
                                else if (!string.IsNullOrWhiteSpace(info.MaxValue))
                                {
                                    // Only an upper bound was supplied, so the comparison is an
                                    // open-ended <=.
                                    whereParam = string.Format(" AND {0} <= '{1}'", field, info.MaxValue);
                                }
                            }
                            else
                            {
                                // Whitespace is trimmed first, because IsComparisonOperator
                                // matches exactly and " = " would otherwise be rejected.
                                string comparison = info.Condition.Trim();
                                // An operator outside the allowed list skips the whole condition,
                                // and nothing is written for it.
                                if (!IsComparisonOperator(comparison))
                                    continue;

                                // For example, operator "=" with Value "abc" on Job gives " AND
                                // a.[Job]='abc' ". The value is always quoted as a string literal.
                                whereParam = string.Format(" AND {0}{1}'{2}' ", fieldName, comparison, info.Value);
                            }

                            // Fragments are appended in list order. Each begins with AND, so the
                            // combined text must follow an existing condition.
                            strWhere.Write(whereParam);
                        }
                    }
                }

                // Replaces null or whitespace with an empty string, so the procedure always
                // receives a string for @exceludes.
                if (string.IsNullOrWhiteSpace(filter.ExcludeTypeIDs))
                    filter.ExcludeTypeIDs = "";

                // Filtering beyond the custom fragment, paging and any rights handling are left to
                // this stored procedure.
                string storedProcName = "spCRM_Interunit_LinkManListAll_2";

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(storedProcName))
                {
                    // Keywords cannot be null at this point because of the default set above, so
                    // ReplaceSqlInjectChar is always called on a string.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSex", DbType.String, filter.Sex);
                    // Classification1 is bound as Int32, while the four partner classifications
                    // below are bound as strings.
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitTypeID", DbType.String, filter.InterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitStyle", DbType.String, filter.InterunitStyle);
                    DbInstance.AddInParameter(dbCommand, "@intInterunitClassification1", DbType.String, filter.InterunitClassification1);
                    DbInstance.AddInParameter(dbCommand, "@intInterunitClassification2", DbType.String, filter.InterunitClassification2);
                    DbInstance.AddInParameter(dbCommand, "@intInterunitClassification3", DbType.String, filter.InterunitClassification3);
                    DbInstance.AddInParameter(dbCommand, "@intInterunitClassification4", DbType.String, filter.InterunitClassification4);
                    // Inactive and the date limits are forwarded exactly as the filter holds them,
                    // with no defaulting in this method.
                    DbInstance.AddInParameter(dbCommand, "@Inactive", DbType.Int32, filter.Inactive);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, filter.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@exceludes", DbType.String, filter.ExcludeTypeIDs);
                    DbInstance.AddInParameter(dbCommand, "@chvDelFlag", DbType.String, filter.DelFlag);
                    // The procedure receives the combined AND-prefixed text built above as an
                    // ordinary string value.
                    DbInstance.AddInParameter(dbCommand, "@chvCustormCondition", DbType.String, strWhere.ToString());
                    // The year is taken from a ChinaDateTime built on the current time, so it is
                    // worked out again on every call.
                    DbInstance.AddInParameter(dbCommand, "@ISSLYear", DbType.Int32, new ChinaDateTime(DateTime.Now).Year);
                    // The page number, page size and returnAll flag are forwarded unchanged. No
                    // range check is done here.
                    DbInstance.AddInParameter(dbCommand, "@chvPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll);

                    // Only the first result set of the procedure is returned.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Wraps a name in square brackets and doubles any closing bracket inside it, so the whole
        /// name stays one identifier. For example, "Na]me" becomes "[Na]]me]".
        /// </summary>
        private static string QuoteColumnName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Accepts exactly nine T-SQL comparison operators. The match is case-sensitive and exact,
        /// so "==", "LIKE" or an operator with spaces around it returns false.
        /// </summary>
        private static bool IsComparisonOperator(string op)
        {
            switch (op)
            {
                case "=":
                case "<>":
                case "!=":
                case ">":
                case "<":
                case ">=":
                case "<=":
                case "!<":
                case "!>":
                    return true;
                default:
                    return false;
            }
        }
        #endregion



        #region 获取高级查询自定义字段列表
        /// <summary>
        /// 获取高级查询自定义字段列表
        /// </summary>
        /// <returns></returns>
        public DataSet SelectAdvancedFieldList()
        {
            try
            {
                // Two statements run in one batch. The first lists the linkman fields with
                // isSysData = 1 and the second those with isSysData = 0. Both are limited to
                // fields flagged isShowInAdd and ordered by SortOrder.
                string sql = @"SELECT TagObjectName,
                                      TagObjectValue,
                                      CoTableField,
                                      isSysData,
                                      ShowType
                                FROM CRM_ConstDefineCusSetting 
                                WHERE CoObject = 'linkman' 
                                AND isShowInAdd = 1 
                                AND isSysData = 1 
                                order BY  SortOrder ASC;

                                SELECT  TagObjectName ,
                                        TagObjectValue ,
                                        CoTableField,
                                        isSysData,
                                        ShowType
                                FROM    dbo.CRM_ConstDefineCusSetting 
                                WHERE   CoObject = 'linkman'
                                        AND isSysData = 0
                                        AND isShowInAdd = 1
                                ORDER BY SortOrder ASC";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The DataSet holds two tables in statement order: Tables[0] for system fields
                    // and Tables[1] for the others. Callers that read them by index depend on that
                    // order.
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 新增联系人
        /// <summary>
        /// 新增往来单位联系人
        /// </summary>
        /// <param name="newInfo">LinkManInfo</param>
        /// <param name="autoCreate">自动创建的联系人</param>
        /// <returns>0表示成功</returns>
        public int InsertLinkMan(ref LinkManInfo newInfo, bool autoCreate = false)
        {
            try
            {
                // The new contact is created by spCRM_LinkManAdd. Its RETURN value is this
                // method's result, with 0 meaning success.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_LinkManAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitTypeID", DbType.String, newInfo.InterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, newInfo.CreatorTypeID);
                    // Apostrophes are removed from the name before it is stored. A null Name
                    // throws here and surfaces as a ProgramException.
                    DbInstance.AddInParameter(dbCommand, "@chvName", DbType.String, newInfo.Name.Replace("'", string.Empty));
                    DbInstance.AddInParameter(dbCommand, "@chvSex", DbType.String, newInfo.Sex);
                    DbInstance.AddInParameter(dbCommand, "@dtmBirthday", DbType.DateTime, newInfo.BirthDay);
                    DbInstance.AddInParameter(dbCommand, "@chvJob", DbType.String, newInfo.Job);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartmentTypeID", DbType.String, newInfo.DepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, newInfo.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvOfficePhone", DbType.String, newInfo.OfficePhone);
                    DbInstance.AddInParameter(dbCommand, "@chvFax", DbType.String, newInfo.Fax);
                    DbInstance.AddInParameter(dbCommand, "@chvOfficeEMail", DbType.String, newInfo.OfficeEMail);
                    DbInstance.AddInParameter(dbCommand, "@chvPersonEMail", DbType.String, newInfo.PersonEMail);
                    DbInstance.AddInParameter(dbCommand, "@chvMailAddress", DbType.String, newInfo.MailAddress);
                    DbInstance.AddInParameter(dbCommand, "@chvAddress", DbType.String, newInfo.Address);
                    DbInstance.AddInParameter(dbCommand, "@chvPostalCode", DbType.String, newInfo.PostalCode);
                    DbInstance.AddInParameter(dbCommand, "@chvHomePhone", DbType.String, newInfo.HomePhone);
                    DbInstance.AddInParameter(dbCommand, "@chvCall", DbType.String, newInfo.Call);
                    DbInstance.AddInParameter(dbCommand, "@chvMobilePhone", DbType.String, newInfo.MobilePhone);
                    DbInstance.AddInParameter(dbCommand, "@chvMimiPhone", DbType.String, newInfo.MimiPhone);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, newInfo.Description);
                    // DefaultLinkMan is bound as Int32 despite the chv prefix on the parameter
                    // name.
                    DbInstance.AddInParameter(dbCommand, "@chvDefaultLinkMan", DbType.Int32, newInfo.DefaultLinkMan);
                    DbInstance.AddInParameter(dbCommand, "@QQNum", DbType.String, newInfo.QQNum);
                    DbInstance.AddInParameter(dbCommand, "@Instrist", DbType.String, newInfo.Instrist);
                    DbInstance.AddInParameter(dbCommand, "@Hometown", DbType.String, newInfo.Hometown);
                    DbInstance.AddInParameter(dbCommand, "@chvField1", DbType.String, newInfo.Field1);
                    DbInstance.AddInParameter(dbCommand, "@chvField2", DbType.String, newInfo.Field2);
                    DbInstance.AddInParameter(dbCommand, "@chvField3", DbType.String, newInfo.Field3);
                    DbInstance.AddInParameter(dbCommand, "@chvField4", DbType.String, newInfo.Field4);
                    DbInstance.AddInParameter(dbCommand, "@chvField5", DbType.String, newInfo.Field5);
                    DbInstance.AddInParameter(dbCommand, "@chvField6", DbType.String, newInfo.Field6);
                    DbInstance.AddInParameter(dbCommand, "@chvField7", DbType.String, newInfo.Field7);
                    DbInstance.AddInParameter(dbCommand, "@chvField8", DbType.String, newInfo.Field8);
                    DbInstance.AddInParameter(dbCommand, "@chvField9", DbType.String, newInfo.Field9);
                    DbInstance.AddInParameter(dbCommand, "@chvField10", DbType.String, newInfo.Field10);
                    DbInstance.AddInParameter(dbCommand, "@chvField11", DbType.String, newInfo.Field11);
                    DbInstance.AddInParameter(dbCommand, "@chvField12", DbType.String, newInfo.Field12);
                    DbInstance.AddInParameter(dbCommand, "@chvField13", DbType.String, newInfo.Field13);
                    DbInstance.AddInParameter(dbCommand, "@chvField14", DbType.String, newInfo.Field14);
                    DbInstance.AddInParameter(dbCommand, "@chvField15", DbType.String, newInfo.Field15);
                    DbInstance.AddInParameter(dbCommand, "@chvField16", DbType.String, newInfo.Field16);
                    DbInstance.AddInParameter(dbCommand, "@chvField17", DbType.String, newInfo.Field17);
                    DbInstance.AddInParameter(dbCommand, "@chvField18", DbType.String, newInfo.Field18);
                    DbInstance.AddInParameter(dbCommand, "@chvField19", DbType.String, newInfo.Field19);
                    DbInstance.AddInParameter(dbCommand, "@chvField20", DbType.String, newInfo.Field20);
                    DbInstance.AddInParameter(dbCommand, "@isSL", DbType.Int32, newInfo.isSL);
                    DbInstance.AddInParameter(dbCommand, "@Classification1", DbType.Int32, newInfo.Classification1);
                    // Tells the procedure whether the contact is being created automatically
                    // rather than entered by a user.
                    DbInstance.AddInParameter(dbCommand, "@AutoCreate", DbType.Boolean, autoCreate);
                    DbInstance.AddInParameter(dbCommand, "@Holiday1", DbType.DateTime, newInfo.Holiday1);
                    DbInstance.AddInParameter(dbCommand, "@Holiday2", DbType.DateTime, newInfo.Holiday2);
                    DbInstance.AddInParameter(dbCommand, "@Holiday3", DbType.DateTime, newInfo.Holiday3);
                    DbInstance.AddInParameter(dbCommand, "@Holiday4", DbType.DateTime, newInfo.Holiday4);
                    DbInstance.AddInParameter(dbCommand, "@Holiday5", DbType.DateTime, newInfo.Holiday5);
                    DbInstance.AddInParameter(dbCommand, "@inactive", DbType.Int32, newInfo.Inactive);

                    DbInstance.AddInParameter(dbCommand, "@WeiXiNumber", DbType.String, newInfo.WeiXiNumber);

                    // Receives the TypeID the procedure assigns, up to 30 characters.
                    DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String, 30);

                    // Captures the procedure's RETURN code under the name @Error.
                    DbInstance.AddParameter(dbCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // Output and return-value parameters only hold values after ExecuteNonQuery
                    // has finished, so this read must stay after the execute call.
                    int result = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Error"));

                    // The new TypeID is copied into newInfo only on success. On any non-zero code,
                    // newInfo.TypeID keeps whatever value it had before.
                    if (result == 0)
                    {
                        newInfo.TypeID = DbInstance.GetParameterValue(dbCommand, "@chvTypeID").ToString();
                    }

                    // Non-zero codes are passed straight to the caller to interpret, and no
                    // exception is raised for them.
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 编辑联系人
        /// <summary>
        /// 更新联系人
        /// </summary>
        /// <param name="userTypeId">当前操作员工</param>
        /// <param name="newInfo">要更新LinkManInfo</param>
        /// <returns>0表示成功</returns>
        public int UpdateLinkMan(string userTypeId, LinkManInfo newInfo)
        {
            try
            {
                // Updates the contact through spCRM_LinkManEdit. The procedure's RETURN code is
                // the result, with 0 meaning success.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_LinkManEdit"))
                {
                    // TypeID selects the contact row to change. Unlike insert, there is no output
                    // parameter for it.
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, newInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitTypeID", DbType.String, newInfo.InterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, newInfo.CreatorTypeID);
                    // Unlike InsertLinkMan, the name is sent exactly as given, with apostrophes
                    // left in.
                    DbInstance.AddInParameter(dbCommand, "@chvName", DbType.String, newInfo.Name);
                    DbInstance.AddInParameter(dbCommand, "@chvSex", DbType.String, newInfo.Sex);
                    DbInstance.AddInParameter(dbCommand, "@dtmBirthday", DbType.DateTime, newInfo.BirthDay);
                    DbInstance.AddInParameter(dbCommand, "@chvJob", DbType.String, newInfo.Job);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartmentTypeID", DbType.String, newInfo.DepartmentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, newInfo.Department);
                    DbInstance.AddInParameter(dbCommand, "@chvOfficePhone", DbType.String, newInfo.OfficePhone);
                    DbInstance.AddInParameter(dbCommand, "@chvFax", DbType.String, newInfo.Fax);
                    DbInstance.AddInParameter(dbCommand, "@chvOfficeEMail", DbType.String, newInfo.OfficeEMail);
                    DbInstance.AddInParameter(dbCommand, "@chvPersonEMail", DbType.String, newInfo.PersonEMail);
                    DbInstance.AddInParameter(dbCommand, "@chvMailAddress", DbType.String, newInfo.MailAddress);
                    DbInstance.AddInParameter(dbCommand, "@chvAddress", DbType.String, newInfo.Address);
                    DbInstance.AddInParameter(dbCommand, "@chvPostalCode", DbType.String, newInfo.PostalCode);
                    DbInstance.AddInParameter(dbCommand, "@chvHomePhone", DbType.String, newInfo.HomePhone);
                    DbInstance.AddInParameter(dbCommand, "@chvCall", DbType.String, newInfo.Call);
                    DbInstance.AddInParameter(dbCommand, "@chvMobilePhone", DbType.String, newInfo.MobilePhone);
                    DbInstance.AddInParameter(dbCommand, "@chvMimiPhone", DbType.String, newInfo.MimiPhone);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, newInfo.Description);
                    DbInstance.AddInParameter(dbCommand, "@chvDefaultLinkMan", DbType.Int32, newInfo.DefaultLinkMan);
                    DbInstance.AddInParameter(dbCommand, "@QQNum", DbType.String, newInfo.QQNum);
                    DbInstance.AddInParameter(dbCommand, "@Instrist", DbType.String, newInfo.Instrist);
                    DbInstance.AddInParameter(dbCommand, "@Hometown", DbType.String, newInfo.Hometown);
                    DbInstance.AddInParameter(dbCommand, "@chvField1", DbType.String, newInfo.Field1);
                    DbInstance.AddInParameter(dbCommand, "@chvField2", DbType.String, newInfo.Field2);
                    DbInstance.AddInParameter(dbCommand, "@chvField3", DbType.String, newInfo.Field3);
                    DbInstance.AddInParameter(dbCommand, "@chvField4", DbType.String, newInfo.Field4);
                    DbInstance.AddInParameter(dbCommand, "@chvField5", DbType.String, newInfo.Field5);
                    DbInstance.AddInParameter(dbCommand, "@chvField6", DbType.String, newInfo.Field6);
                    DbInstance.AddInParameter(dbCommand, "@chvField7", DbType.String, newInfo.Field7);
                    DbInstance.AddInParameter(dbCommand, "@chvField8", DbType.String, newInfo.Field8);
                    DbInstance.AddInParameter(dbCommand, "@chvField9", DbType.String, newInfo.Field9);
                    DbInstance.AddInParameter(dbCommand, "@chvField10", DbType.String, newInfo.Field10);
                    DbInstance.AddInParameter(dbCommand, "@chvField11", DbType.String, newInfo.Field11);
                    DbInstance.AddInParameter(dbCommand, "@chvField12", DbType.String, newInfo.Field12);
                    DbInstance.AddInParameter(dbCommand, "@chvField13", DbType.String, newInfo.Field13);
                    DbInstance.AddInParameter(dbCommand, "@chvField14", DbType.String, newInfo.Field14);
                    DbInstance.AddInParameter(dbCommand, "@chvField15", DbType.String, newInfo.Field15);
                    DbInstance.AddInParameter(dbCommand, "@chvField16", DbType.String, newInfo.Field16);
                    DbInstance.AddInParameter(dbCommand, "@chvField17", DbType.String, newInfo.Field17);
                    DbInstance.AddInParameter(dbCommand, "@chvField18", DbType.String, newInfo.Field18);
                    DbInstance.AddInParameter(dbCommand, "@chvField19", DbType.String, newInfo.Field19);
                    DbInstance.AddInParameter(dbCommand, "@chvField20", DbType.String, newInfo.Field20);
                    DbInstance.AddInParameter(dbCommand, "@isSL", DbType.Int32, newInfo.isSL);
                    DbInstance.AddInParameter(dbCommand, "@Classification1", DbType.Int32, newInfo.Classification1);

                    DbInstance.AddInParameter(dbCommand, "@Holiday1", DbType.DateTime, newInfo.Holiday1);
                    DbInstance.AddInParameter(dbCommand, "@Holiday2", DbType.DateTime, newInfo.Holiday2);
                    DbInstance.AddInParameter(dbCommand, "@Holiday3", DbType.DateTime, newInfo.Holiday3);
                    DbInstance.AddInParameter(dbCommand, "@Holiday4", DbType.DateTime, newInfo.Holiday4);
                    DbInstance.AddInParameter(dbCommand, "@Holiday5", DbType.DateTime, newInfo.Holiday5);
                    DbInstance.AddInParameter(dbCommand, "@inactive", DbType.Int32, newInfo.Inactive);

                    // The editing employee is passed separately from CreatorTypeID, so the
                    // procedure receives both.
                    DbInstance.AddInParameter(dbCommand, "@EditorTypeId", DbType.String, userTypeId);

                    DbInstance.AddInParameter(dbCommand, "@WeiXiNumber", DbType.String, newInfo.WeiXiNumber);

                    // The RETURN value is bound as @Error, the same way as on insert.
                    DbInstance.AddParameter(dbCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // Read after execution. Non-zero codes come back as values and do not throw.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Error"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 获取往来单位联系人详细信息
        /// <summary>
        /// 获取往来单位联系人详细信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectLinkManInfo(string typeId)
        {
            try
            {
                // LEFT JOINs keep the contact even when its partner, department, classification or
                // employee references are missing; those columns are then null. Partner columns
                // are renamed with an Interunit prefix so they do not clash with the same-named
                // columns in a.*. The department must match on both its TypeID and the contact's
                // InterunitTypeID. CRM_Employee is joined three times to resolve the creator,
                // editor and replacement names.
                string sql = @"SELECT a.*,b.[CreatorTypeID] AS [InterunitCreatorTypeID],b.[CreateDate] AS [InterunitCreateDate],
                                    b.[Department] AS [InterunitDepartment],b.[Department1] AS [InterunitDepartment1],b.[Department2] AS [InterunitDepartment2],
                                    b.[DepartmentRange] AS [InterunitDepartmentRange],b.[Department1Range] AS [InterunitDepartment1Range],
                                    b.[Department2Range] AS [InterunitDepartment2Range],b.Name AS InterunitName,
                                    c.[Name] AS [DepartmentName],c.[TypeID] AS [DepartmentTypeID],
                                    d.[Name] AS Classification1Name,
                                    emp.Name as CreatorName,ed.Name as EditorName
                                    ,rm.Name AS ReplacementName
                                    FROM [CRM_LinkMan] AS a
							        LEFT JOIN [CRM_Interunit] AS b ON a.[InterunitTypeID] = b.[TypeID]
							        LEFT JOIN [CRM_LinkManDepartment] AS c ON a.[DepartmentTypeID] = c.[TypeID] AND a.[InterunitTypeID] = c.[InterunitTypeID]
                                    LEFT JOIN CRM_LinkManClassification1 AS d ON a.Classification1 = d.ID
                                    LEFT JOIN CRM_Employee as emp ON a.CreatorTypeID=emp.TypeID
                                    LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                                    LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID
							        WHERE a.[TypeID]=@TypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Returns an empty table when no contact has this TypeID.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
        #region 获取外部联系人
        /// <summary>
        /// 获取外部联系人
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectExternalInfo(string typeId)
        {
            try
            {
                // The INNER JOIN means no row is returned when the contact has no
                // ExternalEmployeeTypeID or when that ID matches no employee.
                string sql = @"SELECT b.TypeID as ExternalEmployeeTypeID,b.Name as ExternalEmployeeTypeName,b.MobilePhone FROM dbo.CRM_LinkMan AS a INNER JOIN dbo.CRM_Employee AS b
                                    ON a.ExternalEmployeeTypeID=b.TypeID
                                    WHERE a.[TypeID]= @TypeID";

                // Each row gives the linked employee's TypeID, name and mobile phone.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Unlike the rest of the class, failures here return null rather than throwing.
                // Callers must handle both null and an empty table. A CrmCustomException is
                // returned as null without being logged.
                return null;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Database errors are logged and then swallowed, so the caller only sees null.
                return null;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Any other exception is also logged and reported to the caller as null.
                return null;
            }
        }
        #endregion
        #region 删除联系人
        /// <summary>
        /// 删除往来单位联系人
        /// </summary>
        /// <param name="linkManTypeId">往来单位联系人TypeId</param>
        public void DeleteLinkMan(string linkManTypeId)
        {
            try
            {
                // The deletion is done entirely by spCRM_LinkManDel. No return code is read, so
                // this method cannot report that nothing was deleted.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_LinkManDel"))
                {
                    // The TypeID passes through ReplaceSqlInjectChar before it is bound.
                    DbInstance.AddInParameter(dbCommand, "@LinkManTypeId", DbType.String, linkManTypeId.ReplaceSqlInjectChar());

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 根据往来单位TypeID查询联系人列表
        /// <summary>
        /// 根据往来单位TypeID查询联系人列表
        /// </summary>
        /// <param name="interunitTypeId"></param>
        /// <returns></returns>
        public DataTable SelectLinkManByInterunitTypeId(string interunitTypeId)
        {
            try
            {
                // Returns raw CRM_LinkMan columns with no joins, no delete-flag filter and no
                // ordering.
                string sql = "SELECT * FROM CRM_LinkMan WHERE InterunitTypeID = @InterunitTypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // An empty result means the partner has no contacts.
                    DbInstance.AddInParameter(dbCommand, "@InterunitTypeID", DbType.String, interunitTypeId.ReplaceSqlInjectChar());

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 查询往来单位联系人总数
        /// <summary>
        /// 查询往来单位联系人总数
        /// </summary>
        public int SelectLinkManTotal()
        {
            try
            {
                // Counts every row in CRM_LinkMan, with no filter on delete flag, inactivity or
                // user rights.
                string sql = "select count(*) from CRM_LinkMan";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // ExecuteScalar returns the single COUNT value, which is converted to int.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 获取往来单位工作经历列表
        /// <summary>
        /// 获取往来单位工作经历列表
        /// </summary>
        /// <param name="linkmantypeid">往来单位联系人typeid</param>
        /// <returns></returns>
        public DataTable SelectWorkExperienceList(string linkmantypeid)
        {
            try
            {
                // Returns every work-history row linked to the contact through CoLinkManTypeID, in
                // no particular order.
                string sql = "SELECT * FROM CRM_LinkManWork WHERE CoLinkManTypeID=@CoLinkManTypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The contact TypeID is bound as given, without ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(dbCommand, "@CoLinkManTypeID", DbType.String, linkmantypeid);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 获取联系人某条工作经历
        /// <summary>
        /// 获取往来单位联系人某条工作经历
        /// </summary>
        /// <param name="wefid"></param>
        /// <returns></returns>
        public DataRow SelectWorkExperience(int wefid)
        {
            try
            {
                string sql = "SELECT * FROM CRM_LinkManWork WHERE ID=@ID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Looks the row up by the integer key ID.
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, wefid);

                    DataTable dt=DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // Returns null rather than an empty row when no record has this ID.
                    return dt.Rows.Count>0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 删除联系人的某条工作经历
        /// <summary>
        /// 删除往来单位联系人的某条工作经历
        /// </summary>
        /// <param name="workid"></param>
        public void DeleteWorkExperience(int workid)
        {
            try
            {
                // T-SQL lets the FROM keyword be left out of DELETE. An ID with no matching row
                // deletes nothing and raises no error.
                string sql = "DELETE dbo.CRM_LinkManWork WHERE ID=@ID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, workid);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 保存联系人某条工作经历
        /// <summary>
        /// 保存往来联系人某条工作经历
        /// </summary>
        /// <param name="wef"></param>
        public void SaveWorkExperience(WorkExperienceInfo wef)
        {
            try
            {
                string sql = string.Empty;

                // A non-null ID means an existing row is updated. A null ID means a new row is
                // inserted.
                if (wef.ID.HasValue)
                {
                    // The update leaves CoLinkManTypeID unchanged, so an entry cannot be moved to
                    // another contact. ModifyDate is set from the database server clock.
                    sql = @" UPDATE dbo.CRM_LinkManWork
                         SET    CompanyName = @CompanyName ,
                                WorkBeginDate = @WorkBeginDate ,
                                WorkEndDate = @WorkEndDate ,
                                Job = @Job ,
                                Description = @Description ,
                                ModifyDate = GETDATE()
                         WHERE  ID = @ID ;";
                }
                else
                {
                    // Both CreateDate and ModifyDate are set from the server clock. The database
                    // generates the new ID, and it is not written back to wef.
                    sql = @"INSERT INTO dbo.CRM_LinkManWork
                                ( CoLinkManTypeID ,
                                  CompanyName ,
                                  Job ,
                                  Description ,
                                  WorkBeginDate ,
                                  WorkEndDate ,
                                  CreateDate ,
                                  ModifyDate
                                )
                        VALUES  ( @CoLinkManTypeID , -- CoLinkManTypeID - varchar(30)
                                  @CompanyName , -- CompanyName - varchar(100)
                                  @Job , -- Job - varchar(100)
                                  @Description , -- Description - varchar(2000)
                                  @WorkBeginDate , -- WorkBeginDate - datetime
                                  @WorkEndDate , -- WorkEndDate - datetime
                                  GETDATE(), -- CreateDate - datetime
                                  GETDATE()  -- ModifyDate - datetime
                                )";
                }

                // All seven parameters are added for either statement. Parameters the chosen
                // statement never references are ignored, and @ID is bound to null when inserting.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, wef.ID);
                    DbInstance.AddInParameter(dbCommand, "@CoLinkManTypeID", DbType.String, wef.CoLinkManTypeID);
                    DbInstance.AddInParameter(dbCommand, "@CompanyName", DbType.String, wef.CompanyName);
                    DbInstance.AddInParameter(dbCommand, "@Job", DbType.String, wef.Job);
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, wef.Description);
                    DbInstance.AddInParameter(dbCommand, "@WorkBeginDate", DbType.DateTime, wef.WorkBeginDate);
                    DbInstance.AddInParameter(dbCommand, "@WorkEndDate", DbType.DateTime, wef.WorkEndDate);
                    

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 验证联系人唯一性字段验证
        /// <summary>
        /// 验证联系人手机号是否存在
        /// </summary>
        /// <param name="interunit"></param>
        /// <param name="mobilePhone"></param>
        /// <returns></returns>
        public bool CheckLinkManMobileIsExists(string interunit, string linkManTypeID, string mobilePhone)
        {
            try
            {
                // Starts with @ISEXIST at 0 and finds the template of the partner's style. It then
                // reads the system parameter named 'InterunitValidateChoose' plus that template
                // ID, which is a comma-separated list of field-setting IDs. The result becomes 1
                // only when that list contains the partner template's MobilePhone field and some
                // other contact already has the same MobilePhone. For example, with template 5 the
                // parameter is 'InterunitValidateChoose5'. If the partner or its style is missing,
                // no template is found and the result stays 0.
                string sql = @"
                    DECLARE @TemplateId INT;
                    SET @ISEXIST=0;

                    SELECT @TemplateId=a.UsetempletID  FROM dbo.CRM_InterunitStyle AS a
                    INNER  JOIN dbo.CRM_Interunit AS b ON a.TypeID=b.Style
                    WHERE b.TypeID=ISNULL(@interunit,'');
                    IF @TemplateId IS NOT NULL
                    BEGIN
                        --唯一性字段检查设置
                        DECLARE @UniqueFieldCheckSetting VARCHAR(200);
	                    SELECT @UniqueFieldCheckSetting=Value FROM dbo.CRM_SystemParameter AS b 
                        WHERE b.[Parameter] = 'InterunitValidateChoose'+CONVERT(VARCHAR(40),@TemplateId);

                        IF ISNULL(@UniqueFieldCheckSetting,'')<>''   
                                AND EXISTS(SELECT 1 FROM dbo.f_split(@UniqueFieldCheckSetting,',') AS a 
                                INNER JOIN  dbo.CRM_ConstDefineCusSetting AS b ON CONVERT(INT,a.a)=b.ID
		                        WHERE b.CoObject='interunit' AND b.CoTempletID=@TemplateId AND b.CoTableField='MobilePhone')

                                AND EXISTS(SELECT ID FROM CRM_LinkMan WHERE MobilePhone = @MobilePhone AND TypeID <> ISNULL(@LinkMan,''))
                        BEGIN
	                        SET @ISEXIST=1;
                        END
                    END
                ";
                // A blank ID becomes "", so for a new contact the TypeID <> '' test compares
                // against every existing contact. The phone search runs over all contacts, not
                // only those of the same partner.
                linkManTypeID = string.IsNullOrWhiteSpace(linkManTypeID) ? "" : linkManTypeID;

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@interunit", DbType.String, interunit);
                    DbInstance.AddInParameter(dbCommand, "@MobilePhone", DbType.String, mobilePhone);
                    DbInstance.AddInParameter(dbCommand, "@LinkMan", DbType.String, linkManTypeID);
                    // @ISEXIST is assigned inside the batch and returned as an output parameter.
                    // It is read back after execution.
                    DbInstance.AddOutParameter(dbCommand, "@ISEXIST", DbType.Boolean, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // true means the mobile number must be unique for this template and is already
                    // in use by another contact.
                    return Convert.ToBoolean(DbInstance.GetParameterValue(dbCommand, "@ISEXIST"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 添加往来单位联系人快速搜索功能
        /// <summary>
        /// 添加往来单位联系人快速搜索
        /// </summary>
        public DataTable SelectLinkmanFastSearchResult(string keyWords, string employeeTypeID, int pageIndex, out int totalCount)
        {
            try
            {
                // The page size is not passed in, so it is decided by
                // spCRM_Interunit_LinkManListForFastQuery_2.
                string storedSql = "spCRM_Interunit_LinkManListForFastQuery_2";

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(storedSql))
                {
                    // Blank keywords become an empty string. Other keywords pass through
                    // ReplaceSqlInjectChar first.
                    DbInstance.AddInParameter(dbCommand, "chvKeywords", DbType.String, string.IsNullOrWhiteSpace(keyWords) ? string.Empty : keyWords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "chvEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, pageIndex); 

                    DataTable result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // The total is read from the TotalCount column of the first row, which is
                    // expected on every returned row. For example, a value of "57" gives
                    // totalCount 57, and an empty page gives 0.
                    totalCount = result.Rows.Count == 0 ? 0 : int.Parse(result.Rows[0]["TotalCount"].ToString());

                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="typeid">数据typeid</param>
        /// <returns></returns>
        public DataRow SelectColProperty(string typeid)
        {
            try
            {
                 // Returns the first row from spCRM_GetLinkmanCoProperty for this contact, or null
                 // when the procedure returns no rows.
                 using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_GetLinkmanCoProperty"))
                 {
                     // The parameter name is given without the @ prefix, just as in the
                     // fast-search method.
                     DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, typeid);

                     DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                     return dt.Rows.Count>0 ? dt.Rows[0] : null;
                 }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #region 修改往来单位联系人对应的外部联系人信息
        /// <summary>
        /// 修改往来单位联系人对应的外部联系人信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="externalEmployeeTypeID"></param>
        public void UpdateExternalEmployeeTypeID(string typeId, string externalEmployeeTypeID)
        {
            try
            {
                // Overwrites the contact's link to an external employee. The affected row count is
                // not checked, so an unknown TypeID passes without error.
                string sql = @"UPDATE dbo.CRM_LinkMan SET ExternalEmployeeTypeID=@ExternalEmployeeTypeID WHERE TypeID=@TypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // TypeID selects the row, and the second parameter becomes the new
                    // ExternalEmployeeTypeID value.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@ExternalEmployeeTypeID", DbType.String, externalEmployeeTypeID);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
    }
}
