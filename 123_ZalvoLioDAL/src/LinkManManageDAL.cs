/*
 * Reads, writes and searches contact records and their work-experience rows, and checks contact
 * mobile numbers for duplicates, all through the inherited DbInstance. Each public method builds
 * one DbCommand, either a stored procedure or an inline SQL batch, binds its inputs as parameters,
 * executes it, and hands back the first table, a row, a scalar, or an output or return value.
 * Several methods read CurrentUserInfo.TypeID from the base class to pass the logged-in employee
 * to a procedure. The paged search turns caller-supplied advanced conditions into an SQL fragment
 * that is passed to its procedure as one string parameter. Every method uses the same error
 * handling: CrmCustomException passes through unchanged, and any other exception is logged and
 * replaced by a ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using ZalvoLio.Model;


namespace ZalvoLio.DAL
{
    /// <summary>
    /// 联系人管理数据层
    /// </summary>
    public class LinkManManageDAL : CrmDalBase
    {
        /// <summary>
        /// Operators accepted by the generic comparison branch of the paged search. The input is
        /// checked after Trim and ToLower, so "&gt;=" or "LIKE" pass, but the text written into the
        /// SQL is the caller's Condition exactly as given, with no spaces added. "in", "notin",
        /// "between" and an exact lower-case "like" are handled earlier and never reach this list.
        /// </summary>
        private static readonly string[] AllowedConditions = { "=", "<>", "!=", ">", "<", ">=", "<=", "like", "not like" };

        /// <summary>
        /// Doubles every single quote so the value can sit between the '...' quotes the search
        /// writes around it; for example O'Neil becomes O''Neil. A null value would throw, so the
        /// only caller checks IsNullOrWhiteSpace first.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value.Replace("'", "''");
        }

        /// <summary>
        /// 查询联系人列表（按最大记录数）
        /// </summary>
        /// <param name="interunitTypeID">客户ID</param>
        /// <param name="maxCount">最大记录数</param>
        /// <returns></returns>
        public DataTable SelectLinkManList(string interunitTypeID, int maxCount)
        {
            // Calls spCRM_CoObjectListTop with the customer type as object A and the contact type
            // as object B, so it lists the contacts linked to one customer. SelectCoLinkManList
            // calls the same procedure but lets the caller choose object A and adds paging
            // arguments.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    // The procedure expects object types as database strings, so the enum values
                    // go through CrmBizObjectTypeDBMap.ToDBString rather than being passed
                    // directly.
                    DbInstance.AddInParameter(dbCommand, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Interunit));
                    DbInstance.AddInParameter(dbCommand, "@chvObjectATypeID", DbType.String, interunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Linkman));
                    // maxCount is forwarded without a range check; its meaning, including for zero
                    // or negative values, is decided by the procedure.
                    DbInstance.AddInParameter(dbCommand, "@intMaxRecorderCount", DbType.Int32, maxCount);

                    // The current user's TypeID comes from the base class, so this method needs a
                    // populated CurrentUserInfo.
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, this.CurrentUserInfo.TypeID);

                    DataSet dsReturn = DbInstance.ExecuteDataSet(dbCommand);
                    // Unlike most methods here, this one checks the table count and returns null
                    // when the procedure produces no result set. Callers must handle null as well
                    // as an empty table.
                    return dsReturn.Tables.Count > 0 ? dsReturn.Tables[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                // The bare throw rethrows with the original stack trace. The catch blocks must
                // stay in this order: C# rejects a specific catch that follows a more general one
                // that already catches it.
                throw;
            }
            catch (DbException ex)
            {
                // The full exception text, including its stack trace, goes to the log behind the
                // localized data-access prefix.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                // Only the message is handed to ProgramException, so callers never see the
                // original DbException object.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Anything that is neither a CrmCustomException nor a DbException is logged under
                // the unknown-error prefix and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取联系人列表
        /// </summary>
        /// <param name="interunitTypeids"></param>
        /// <returns></returns>
        public DataTable SelectLinkManList(List<string> interunitTypeids)
        {
            // Lists contacts with their customer name and first classification name. The INNER
            // JOIN to vwCRM_InterunitForLinkman drops contacts whose InterunitTypeID has no row in
            // that view. ISNULL replaces only a null customer name with '无'. The LEFT JOIN keeps
            // contacts that have no classification, leaving Classification1Name null.
            try
            {
                string sql = @"SELECT  a.* ,
                                        ISNULL(b.Name, '无') AS [InterunitName] ,
                                        b.TypeID AS [InterunitTypeID] ,
                                        c.Name AS Classification1Name
                                FROM    CRM_LinkMan AS a
                                        INNER JOIN vwCRM_InterunitForLinkman AS b ON a.InterunitTypeID = b.TypeID
                                        LEFT JOIN CRM_LinkManClassification1 AS C ON a.Classification1 = c.ID
                                
                                ";
                // One numbered placeholder is generated per id, so ["C01","C02"] gives " WHERE
                // a.InterunitTypeID IN ( @id0,@id1 )". An empty list adds no WHERE, so every
                // joined contact is returned. A null list throws here and comes back as a
                // ProgramException.
                if (interunitTypeids.Count > 0)
                {
                    sql += string.Format(" WHERE   a.InterunitTypeID IN ( {0} )", string.Join(",", interunitTypeids.Select((id, i) => ("@id" + i)).ToList<string>()));
                }

                // ORDER BY has to be appended after the optional WHERE, because SQL requires that
                // clause order.
                sql += " ORDER BY a.InterunitTypeID ASC";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameter names built here must match the placeholders above one for one
                    // (@id0, @id1, and so on), in both count and index.
                    for (int i = 0; i < interunitTypeids.Count; i++)
                    {
                        DbInstance.AddInParameter(dbCommand, "@id" + i, DbType.String, interunitTypeids[i]);
                    }
                    DataSet dsReturn = DbInstance.ExecuteDataSet(dbCommand);
                    // The first table is read without checking that the DataSet has any tables.
                    return dsReturn.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询联系人列表
        /// </summary>
        /// <param name="filter">查询过滤信息</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="returnAll">是否全部返回</param>
        /// <returns></returns>
        public DataTable SelectLinkManList(LinkManSearchFilter filter, int pageIndex, int pageSize,int returnAll)
        {
            // Paged contact search through spCRM_Interunit_LinkManListAll. The method changes the
            // caller's filter in place: it fills default values and escapes the advanced-condition
            // values. Those changes remain visible on the filter after the call, and a second call
            // with the same filter doubles the quotes again.
            try
            {
                // Collects the advanced-condition fragments. If no condition survives the checks
                // below, it stays empty and an empty string is passed to the procedure.
                StringWriter custormWriter = new StringWriter();
                #region 参数处理
                // Keywords is normalised to empty so the ReplaceSqlInjectChar call further down is
                // never made on null.
                if (string.IsNullOrWhiteSpace(filter.Keywords)) { filter.Keywords = string.Empty; }
                // With no employee given, the search runs for the logged-in user.
                if (string.IsNullOrWhiteSpace(filter.EmployeeTypeID)) { filter.EmployeeTypeID = this.CurrentUserInfo.TypeID; }
                // A blank delete flag defaults to "0" before it is passed as @chvDelFlag.
                if (string.IsNullOrWhiteSpace(filter.DelFlag)) { filter.DelFlag = "0"; }
                #endregion
                //处理自定义查询条件
                if (filter.AdvancedConditionList != null)
                {
                    string fieldSql = string.Empty;
                    string conditionSql = string.Empty;
                    // Conditions are processed in list order, and each one either adds one " AND
                    // ..." fragment or is skipped without any error. A skipped condition leaves no
                    // trace in the SQL.
                    foreach (AdvancedQueryConditionInfo conditionItem in filter.AdvancedConditionList)
                    {
                        // A condition needs both a field name and an operator to be used.
                        if (string.IsNullOrWhiteSpace(conditionItem.FieldName) || string.IsNullOrWhiteSpace(conditionItem.Condition))
                        {
                            continue;
                        }
                        // A condition is dropped only when both bounds are blank. A "between" with
                        // only MaxValue therefore continues, and so does any other operator when
                        // only MaxValue is set.
                        if (string.IsNullOrWhiteSpace(conditionItem.Value) && string.IsNullOrWhiteSpace(conditionItem.MaxValue))
                        {
                            continue;
                        }
                        // The field name is written directly into SQL after "a.", so it must be a
                        // single run of word characters. For example, "MobilePhone" passes, while
                        // "a.Name" or "Name desc" is skipped.
                        if (!Regex.IsMatch(conditionItem.FieldName, @"^\w+$"))
                        {
                            continue;
                        }

                        //防注入替换
                        if (!string.IsNullOrWhiteSpace(conditionItem.Value))
                        {
                            // The escaped value replaces the original on the condition object
                            // itself, not on a copy.
                            conditionItem.Value = EscapeSqlLiteral(conditionItem.Value);
                        }
                        if (!string.IsNullOrWhiteSpace(conditionItem.MaxValue))
                        {
                            conditionItem.MaxValue = EscapeSqlLiteral(conditionItem.MaxValue);
                        }

                        // The fragment is cleared at the start of each pass so a condition that
                        // ends up writing nothing cannot resend the previous one.
                        conditionSql = string.Empty;
                        // StyleName is the only field remapped, to the column a.Style. Every other
                        // name is used as a column of alias a.
                        switch (conditionItem.FieldName)
                        {
                            case "StyleName": fieldSql = "a.Style"; break;
                            default:
                                fieldSql = string.Format(" a.{0}", conditionItem.FieldName);
                                break;
                        }

                        // Operator matching in this chain uses ToLower without Trim, so " in" does
                        // not match here. It then fails the whitelist check as well and is
                        // skipped.
                        if (conditionItem.Condition.ToLower() == "in")
                        {
                            // The value is split on commas and each piece is quoted. "1,2" gives "
                            // AND  a.Field IN ('1','2')", and "1, 2" keeps the space inside the
                            // second quote as ' 2'.
                            string[] values = conditionItem.Value.Split(',');
                            List<string> lstValues = values.Select(str => ("'" + str + "'")).ToList<string>();
                            conditionSql = string.Format(" AND {0} IN ({1})", fieldSql, string.Join(",", lstValues));
                        }
                        else if (conditionItem.Condition.ToLower() == "notin")
                        {
                            // Same splitting and quoting as "in", with NOT IN.
                            conditionSql = string.Format(" AND {0} NOT IN ({1})", fieldSql, string.Join(",", (conditionItem.Value.Split(',')).Select(str => ("'" + str + "'")).ToList<string>()));
                        }
                        else if (conditionItem.Condition.ToLower() == "like")
                        {
                            // The value is wrapped in % on both sides, so "abc" becomes LIKE
                            // '%abc%'. Any % or _ inside the value keeps its LIKE wildcard
                            // meaning.
                            conditionSql = string.Format(" AND {0} LIKE '%{1}%'", fieldSql, string.Join(",", conditionItem.Value));
                        }
                        else if (conditionItem.Condition.ToLower() == "between")
                        {
                            // For "between", the column is converted before it is compared.
                            // Decimal fields go through ISNUMERIC and CONVERT(DECIMAL); every
                            // other DataType goes through ISDATE and CONVERT(DATETIME). Values
                            // that cannot be converted become NULL, and NULL fails every
                            // comparison, so those rows drop out.
                            string valueWhere = "";
                            if (conditionItem.DataType == FieldAbstractDataType.Decimal)
                            { valueWhere = string.Format("(CASE ISNUMERIC({0}) WHEN 1 THEN Convert(DECIMAL,{0}) ELSE NULL END )", fieldSql, conditionItem.FieldName); }
                            else
                            { valueWhere = string.Format("(CASE ISDATE({0}) WHEN 1 THEN Convert(DATETIME,{0}) ELSE NULL END )", fieldSql, conditionItem.FieldName); }


                            // Both bounds give an inclusive BETWEEN. Only Value gives >=, and only
                            // MaxValue gives <=. For example, Value "10" and MaxValue "20" on a
                            // decimal field produce "... END ) BETWEEN '10' AND '20'". The bounds
                            // stay quoted literals, and SQL Server converts them to the type of
                            // the converted column.
                            if (!string.IsNullOrWhiteSpace(conditionItem.Value) && !string.IsNullOrWhiteSpace(conditionItem.MaxValue))
                            {
                                conditionSql = string.Format(" AND {0} BETWEEN '{1}' AND '{2}'", valueWhere, conditionItem.Value, conditionItem.MaxValue);
                            }
                            else if (!string.IsNullOrWhiteSpace(conditionItem.Value))
                            {
                                conditionSql = string.Format(" AND {0} >= '{1}'", valueWhere, conditionItem.Value);
                            }
                            else if (!string.IsNullOrWhiteSpace(conditionItem.MaxValue))
                            {
                                conditionSql = string.Format(" AND {0} <= '{1}'", valueWhere, conditionItem.MaxValue);
                            }
                            else
                            {
                                // Given the blank check at the top of the loop, at least one bound
                                // is set whenever execution reaches this chain.
                                continue;
                            }
                        }
                        else if (AllowedConditions.Contains(conditionItem.Condition.Trim().ToLower()))
                        {
                            conditionSql = string.Format(" AND {0}{1}'{2}' ", fieldSql, conditionItem.Condition, conditionItem.Value);
                        }
                        else
                        {
                            // Any operator outside the handled set, such as "contains", drops the
                            // whole condition.
                            continue;
                        }

                        // Every fragment starts with " AND", so the combined string is built to
                        // follow other predicates. It is passed whole as @chvCustormCondition.
                        custormWriter.Write(conditionSql);
                    }
                }
                #region 排除类型
                // ExcludeTypeIDs is a comma-separated list. Each id is quoted and its own quotes
                // are doubled, so "A1,B'2" becomes "'A1','B''2'", and the result is sent as one
                // string in @exceludes.
                string excludeTypeIDs = filter.ExcludeTypeIDs;
                if (!string.IsNullOrWhiteSpace(excludeTypeIDs))
                {
                    excludeTypeIDs = string.Join(",", (excludeTypeIDs.Split(',')).Select(typeid => string.Format("'{0}'", typeid.Replace("'", "''"))).ToArray());
                }
                else {//s.t. 默认为空值导致执行报错
                    // An empty or whitespace-only list is replaced by null rather than passed as
                    // an empty string.
                    excludeTypeIDs = null;
                }
                #endregion

                // Filter fields are bound as they are, apart from the defaults applied above.
                // Unset filter values reach the procedure as nulls or their default values.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_Interunit_LinkManListAll"))
                {
                    // Keywords cannot be null at this point because of the default applied at the
                    // start of the method.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvSex", DbType.String, filter.Sex);//性别
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, filter.Classification1);//联系人级别
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitTypeID", DbType.String, filter.InterunitTypeID);//客户编号
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitStyle", DbType.String, filter.InterunitStyle);//客户类型
                    DbInstance.AddInParameter(dbCommand, "@intInterunitClassification1", DbType.String, filter.InterunitClassification1); //客户级别1
                    DbInstance.AddInParameter(dbCommand, "@intInterunitClassification2", DbType.String, filter.InterunitClassification2); //客户级别2                    
                    DbInstance.AddInParameter(dbCommand, "@intInterunitClassification3", DbType.String, filter.InterunitClassification3); //客户级别3
                    DbInstance.AddInParameter(dbCommand, "@intInterunitClassification4", DbType.String, filter.InterunitClassification4); //客户级别4
                    DbInstance.AddInParameter(dbCommand, "@Inactive", DbType.Int32, filter.Inactive);//状态
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, filter.CreatorTypeID);//创建人ID
                    // Both creation-date limits are passed independently, so either end of the
                    // range can be left open if the filter leaves it unset.
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);//创建时间起始
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);//创建时间截止

                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, filter.Department);

                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@exceludes", DbType.String, excludeTypeIDs);

                    DbInstance.AddInParameter(dbCommand, "@chvDelFlag", DbType.String, filter.DelFlag);
                    // The fragment text built in the loop above is passed as data, and the
                    // procedure decides how to use it.
                    DbInstance.AddInParameter(dbCommand, "@chvCustormCondition", DbType.String, custormWriter.ToString());

                    // Page number, page size and the return-all flag are forwarded untouched.
                    // Their meanings, including any values that switch paging off, are defined by
                    // the procedure.
                    DbInstance.AddInParameter(dbCommand, "@chvPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@returnAll", DbType.Int32, returnAll);//是否全部返回

                    // Only the first result set is returned, and the table count is not checked
                    // beforehand.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取自定义字段列表
        /// </summary>
        /// <returns></returns>
        public DataSet SelectAdvancedFieldList()
        {
            // Runs two SELECTs in one batch. Table 0 holds the system fields (isSysData = 1) and
            // table 1 holds the custom fields (isSysData = 0, with ShowType). Both are limited to
            // contact fields flagged isShowInAdd and ordered by SortOrder. Callers rely on this
            // table order, so the statements must stay in sequence.
            try
            {
                string sql = @"SELECT TagObjectName,
                                      TagObjectValue,
                                      CoTableField,
                                      isSysData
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
                    DataSet dsReturn = DbInstance.ExecuteDataSet(dbCommand);
                    return dsReturn;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 新增联系人信息
        /// </summary>
        /// <param name="newInfo"></param>
        /// <returns></returns>
        public int InsertLinkMan(ref LinkManInfo newInfo)
        {
            // Adds a contact through spCRM_LinkManAdd and returns the procedure's RETURN code,
            // where 0 is treated as success. The new key is written back to newInfo.TypeID only on
            // success. With any other code, newInfo is left unchanged and the caller must inspect
            // the returned value.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_LinkManAdd"))
                {
                    // The creator comes from newInfo rather than from CurrentUserInfo, so the
                    // caller must fill it in.
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitTypeID", DbType.String, newInfo.InterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, newInfo.CreatorTypeID);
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
                    // DefaultLinkMan is sent as an integer, even though its parameter name has the
                    // chv prefix.
                    DbInstance.AddInParameter(dbCommand, "@chvDefaultLinkMan", DbType.Int32, newInfo.DefaultLinkMan);

                    DbInstance.AddInParameter(dbCommand, "@QQNum", DbType.String, newInfo.QQNum);
                    DbInstance.AddInParameter(dbCommand, "@Instrist", DbType.String, newInfo.Instrist);
                    DbInstance.AddInParameter(dbCommand, "@Hometown", DbType.String, newInfo.Hometown);

                    // The twenty generic fields Field1 to Field20 map one-to-one onto @chvField1
                    // to @chvField20. The same block appears in UpdateLinkMan and must stay in
                    // step with it.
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

                    // The generated contact key comes back through this output parameter, which is
                    // declared with size 30.
                    DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String, 30);
                    // The ReturnValue direction captures the procedure's RETURN statement. @Error
                    // is just the local name used to read it back.
                    DbInstance.AddParameter(dbCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);

                    // Output and return parameters are filled in only by executing the command, so
                    // they must be read after this call.
                    DbInstance.ExecuteNonQuery(dbCommand);

                    int iReturnValue = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Error"));
                    if (iReturnValue == 0)
                    {
                        // The key is read only when the code is 0, so a failed insert never
                        // overwrites an existing TypeID.
                        newInfo.TypeID = DbInstance.GetParameterValue(dbCommand, "@chvTypeID").ToString();
                    }
                    // The raw code is returned, and how any nonzero value is interpreted is left
                    // to the caller.
                    return iReturnValue;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改联系人信息
        /// </summary>
        /// <param name="newInfo"></param>
        /// <returns></returns>
        public int UpdateLinkMan(LinkManInfo newInfo)
        {
            // Updates a contact through spCRM_LinkManEdit, identified by newInfo.TypeID. It binds
            // the same field set as the insert and returns the procedure's RETURN code. Nothing is
            // written back to newInfo.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_LinkManEdit"))
                {
                    // TypeID selects the row to edit. Unlike the insert, it is an input here and
                    // there is no output key.
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, newInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitTypeID", DbType.String, newInfo.InterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, newInfo.CreatorTypeID);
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

                    // The return code is captured the same way as in InsertLinkMan.
                    DbInstance.AddParameter(dbCommand, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // Output values exist only after ExecuteNonQuery has run, so this read must
                    // stay after it.
                    int iReturnValue = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Error"));
                    return iReturnValue;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询联系人详细信息
        /// </summary>
        /// <param name="typeId">联系人ID</param>
        /// <returns></returns>
        public DataTable SelectLinkManInfo(string typeId)
        {
            // Fetches one contact by TypeID together with its customer's owner and department
            // columns, its department name, its classification name and its creator's name.
            // Customer columns are renamed with the Interunit prefix so they do not clash with
            // names already returned by a.*. All joins are LEFT, so a contact with missing related
            // rows still comes back. The department join matches on both TypeID and
            // InterunitTypeID. An unknown id gives an empty table, not null.
            try
            {
                string sql = @"SELECT a.*,b.[CreatorTypeID] AS [InterunitCreatorTypeID],b.[CreateDate] AS [InterunitCreateDate],
                                    b.[Department] AS [InterunitDepartment],b.[Department1] AS [InterunitDepartment1],b.[Department2] AS [InterunitDepartment2],
                                    b.[DepartmentRange] AS [InterunitDepartmentRange],b.[Department1Range] AS [InterunitDepartment1Range],
                                    b.[Department2Range] AS [InterunitDepartment2Range],b.Name AS InterunitName,
                                    c.[Name] AS [DepartmentName],c.[TypeID] AS [DepartmentTypeID],
                                    d.[Name] AS Classification1Name,
                                    emp.Name as CreatorName
                                    FROM [CRM_LinkMan] AS a
							        LEFT JOIN [CRM_Interunit] AS b ON a.[InterunitTypeID] = b.[TypeID]
							        LEFT JOIN [CRM_LinkManDepartment] AS c ON a.[DepartmentTypeID] = c.[TypeID] AND a.[InterunitTypeID] = c.[InterunitTypeID]
                                    LEFT JOIN CRM_LinkManClassification1 AS d ON a.Classification1 = d.ID
                                    LEFT JOIN CRM_Employee as emp ON a.CreatorTypeID=emp.TypeID
							        WHERE a.[TypeID]=@TypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The id goes through ReplaceSqlInjectChar before it is bound, so the value
                    // compared is the processed string rather than the raw argument.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                    DataSet dsReturn = DbInstance.ExecuteDataSet(dbCommand);
                    return dsReturn.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询相关联系人列表
        /// </summary>
        /// <param name="mainObjectType"></param>
        /// <param name="mainObjectId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataTable SelectCoLinkManList(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = -1, int pageSize = 30)
        {
            // Lists contacts linked to any object type chosen by the caller, using the same
            // procedure as the first SelectLinkManList overload. Here @intMaxRecorderCount is
            // fixed at 0 and paging arguments are added. The defaults of -1 and 30 are forwarded
            // as they are, and the procedure decides what they mean.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    // The caller's object type is converted to its database string in the same way
                    // as in the first overload.
                    DbInstance.AddInParameter(dbCommand, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObjectType));
                    DbInstance.AddInParameter(dbCommand, "@chvObjectATypeID", DbType.String, mainObjectId);
                    DbInstance.AddInParameter(dbCommand, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Linkman));
                    DbInstance.AddInParameter(dbCommand, "@intMaxRecorderCount", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, this.CurrentUserInfo.TypeID);

                    DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, pageSize);

                    DataSet dsReturn = DbInstance.ExecuteDataSet(dbCommand);
                    return dsReturn.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除联系人
        /// </summary>
        public void DeleteLinkMan(string linkManTypeId)
        {
            // Deletes a contact through spCRM_LinkManDel. Nothing is returned, so the caller
            // cannot tell whether any row matched.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_LinkManDel"))
                {
                    // The id goes through ReplaceSqlInjectChar before binding, as in
                    // SelectLinkManInfo.
                    DbInstance.AddInParameter(dbCommand, "@LinkManTypeId", DbType.String, linkManTypeId.ReplaceSqlInjectChar());
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询客户下联系人列表
        /// </summary>
        /// <param name="interunitTypeId">客户ID</param>
        /// <returns></returns>
        public DataTable SelectLinkManByInterunitTypeId(string interunitTypeId)
        {
            // Returns every column of the contacts belonging to one customer, with no joins. There
            // is no ORDER BY, so row order is whatever the database returns.
            try
            {
                string sql = @"SELECT * FROM CRM_LinkMan WHERE InterunitTypeID = @InterunitTypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@InterunitTypeID", DbType.String, interunitTypeId.ReplaceSqlInjectChar());

                    DataSet dsReturn = DbInstance.ExecuteDataSet(dbCommand);
                    return dsReturn.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询联系人总数
        /// </summary>
        /// <returns></returns>
        public int SelectLinkManTotal()
        {
            // Counts every row in CRM_LinkMan with no filter of any kind. ExecuteScalar returns
            // the single value, which Convert.ToInt32 turns into the result.
            try
            {
                string sql = @"select count(*) from CRM_LinkMan";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        #region 联系人简历管理
        /// <summary>
        /// 查询工作经历列表
        /// </summary>
        /// <param name="linkmantypeid"></param>
        /// <returns></returns>
        public DataTable SelectWorkExperienceList(string linkmantypeid)
        {
            // Lists the work-experience rows for one contact by CoLinkManTypeID, with no ordering.
            // Unlike the contact lookups, the id is bound without ReplaceSqlInjectChar.
            try
            {
                string sql = @"SELECT * FROM CRM_LinkManWork WHERE CoLinkManTypeID=@CoLinkManTypeID"
                ;
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoLinkManTypeID", DbType.String, linkmantypeid);

                    DataSet dsReturn = DbInstance.ExecuteDataSet(dbCommand);
                    return dsReturn.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作经历详情
        /// </summary>
        /// <returns></returns>
        public DataRow SelectWorkExperience(int wefid)
        {
            // Fetches one work-experience row by numeric ID. It returns null when there is no
            // match, so callers must check before reading fields.
            try
            {
                string sql = @"SELECT * FROM CRM_LinkManWork WHERE ID=@ID"
                ;
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, wefid);

                    DataTable dtReturn = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The returned row stays attached to its DataTable, which is still reachable
                    // through the row's Table property.
                    return dtReturn.Rows.Count > 0 ? dtReturn.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Deletes one work-experience row by ID. The affected-row count is discarded, so an
        /// unknown ID fails silently.
        /// </summary>
        public void DeleteWorkExperience(int workid)
        {
            try
            {
                string sql = @"DELETE dbo.CRM_LinkManWork WHERE ID=@ID";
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
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Saves a work-experience record, choosing the statement from wef.ID. With an ID it
        /// updates that row's company, dates, job and description and stamps ModifyDate. Without
        /// one it inserts a new row for CoLinkManTypeID with both timestamps set to GETDATE(). The
        /// update never changes the owning contact, and an ID that matches no row updates nothing
        /// without raising an error.
        /// </summary>
        public void SaveWorkExperience(WorkExperienceInfo wef)
        {
            try
            {
                string sql = string.Empty;
                if (wef.ID.HasValue)
                {
                    // The owning contact is not in the SET list, so an existing record cannot be
                    // moved to another contact through this method.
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

                // All seven parameters are bound whichever statement was chosen. The statement
                // simply ignores the ones it does not reference, such as @ID on insert or
                // @CoLinkManTypeID on update.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // On insert, ID is a null Nullable<int> and goes unused.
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
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 获取联系人联系方式是否和相应客户唯一性字段匹配重复
        /// </summary>
        /// <param name="interunit"></param>
        /// <param name="linkManTypeID"></param>
        /// <param name="mobilePhone"></param>
        /// <returns></returns>
        public bool CheckLinkManMobileIsExists(string interunit, string linkManTypeID, string mobilePhone)
        {
            // Reports whether a mobile number counts as a duplicate under the unique-field
            // settings of the contact's customer template. The batch finds the template through
            // the customer's style. It then reads the parameter 'InterunitValidateChoose' followed
            // by the template id, a comma list of field-setting IDs. If that list includes the
            // customer MobilePhone field for this template, and another contact anywhere in
            // CRM_LinkMan already has the same number, the result is true. A missing template, an
            // empty setting, or no such field gives false.
            try
            {
                // @ISEXIST is set to 0 before any branch, so every path leaves the output defined.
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
                // A blank contact id becomes "" so the check can run for a contact not yet saved.
                // The batch then excludes only TypeID '' from the duplicate search.
                linkManTypeID = string.IsNullOrWhiteSpace(linkManTypeID) ? "" : linkManTypeID;
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@interunit", DbType.String, interunit);
                    DbInstance.AddInParameter(dbCommand, "@MobilePhone", DbType.String, mobilePhone);
                    DbInstance.AddInParameter(dbCommand, "@LinkMan", DbType.String, linkManTypeID);
                    // The output is declared as Boolean, so the 0 or 1 set by the batch comes back
                    // as a bit that Convert.ToBoolean maps to false or true.
                    DbInstance.AddOutParameter(dbCommand, "@ISEXIST", DbType.Boolean, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The output is read only after ExecuteNonQuery, once the batch has assigned
                    // it.
                    return Convert.ToBoolean(DbInstance.GetParameterValue(dbCommand, "@ISEXIST"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 联系人快速查询结果
        /// </summary>
        public System.Data.DataTable SelectLinkmanFastSearchResult(string keyWords, string employeeTypeID, int pageIndex, out int totalCount)
        {
            // Quick search through spCRM_Interunit_LinkManListForFastQuery by keyword and
            // employee, for one page. No page size is passed, so the procedure controls it. Unlike
            // the other procedure calls, the parameter names here have no @ prefix.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_Interunit_LinkManListForFastQuery"))
                {
                    DbInstance.AddInParameter(dbCommand, "chvKeywords", DbType.String, keyWords);
                    DbInstance.AddInParameter(dbCommand, "chvEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, pageIndex);
                    DataTable dtReturn = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The total is taken from the TotalCount column of the first returned row, so
                    // the procedure is expected to repeat the overall count on each row. An empty
                    // page sets totalCount to 0. For example, a first row with TotalCount "57"
                    // gives 57 whatever the page holds.
                    totalCount = dtReturn.Rows.Count == 0 ? 0 : int.Parse(dtReturn.Rows[0]["TotalCount"].ToString());
                    // The table is returned with the TotalCount column still in it.
                    return dtReturn;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
