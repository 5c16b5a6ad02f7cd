/*
 * Turns advanced-query conditions into SQL filter text and reads and writes service process and
 * reminder records. GetMoreFilterStr checks each condition, builds an operator clause for it and
 * appends it to one of two text buffers: fixed fields go to one and dynamic fields to the other.
 * SelectServiceExportList passes both buffers as string parameters to spCRM_ServiceManageList
 * along with the simple filter values. The remaining methods run one parameterized SQL statement
 * or stored procedure each through the shared DbInstance. Every public method rethrows
 * CrmCustomException unchanged, and logs and wraps any other error in a ProgramException that
 * carries only the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.IO;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.Business.ServiceManage
{
    /// <summary>
    /// 服务管理
    /// </summary>
    public partial class ServiceManagerDAL : CrmDalBase
    {
        #region 带高级查询的获取服务列表查询语句部分

        /// <summary>
        /// 高级查询条件返回两个查询语句
        /// custormCondition：固定字段的查询语句
        /// dycondition：动态字段的查询条件{0}表示FieldName 
        /// {1}表示条件
        /// </summary>
        /// <param name="advancedConditionList">高级查询条件</param>
        private void GetMoreFilterStr(List<AdvancedQueryConditionInfo> advancedConditionList, out StringWriter custormCondition, out StringWriter dycondition)
        {
            // Both writers are created before any check, so the caller always gets two non-null
            // buffers. A null or empty list yields two empty strings.
            custormCondition = new StringWriter();
            dycondition = new StringWriter();
            // Conditions are written in list order. Each written condition adds one line that
            // starts with " AND ", so the buffers can be appended after an existing WHERE clause.
            if (advancedConditionList != null)
            {
                foreach (AdvancedQueryConditionInfo info in advancedConditionList)
                {
                    // An entry is skipped without error when it has no field name, no operator, or
                    // neither Value nor MaxValue. One bound alone is enough for the entry to be
                    // used.
                    if (!string.IsNullOrWhiteSpace(info.FieldName) && !string.IsNullOrWhiteSpace(info.Condition) && (!string.IsNullOrWhiteSpace(info.Value) || !string.IsNullOrWhiteSpace(info.MaxValue)))
                    {
                        // The field name is later placed directly into SQL text as a column name,
                        // so anything other than the characters IsColumnName allows stops the
                        // whole list with an ArgumentException. In SelectServiceExportList that
                        // exception becomes a ProgramException.
                        if (!IsColumnName(info.FieldName))
                        {
                            throw new ArgumentException("FieldName", "advancedConditionList");
                        }
                        string condition = string.Empty;
                        // Operators are compared in lower case, so "IN", "In" and "in" all take
                        // this branch. Any word not matched below, apart from the comparison
                        // symbols, is rejected further down.
                        if (info.Condition.ToLower() == "in")
                        {
                            // Value is split on commas and each piece is quoted with its single
                            // quotes doubled. Pieces are not trimmed or dropped, so "A, O'B"
                            // becomes IN ('A',' O''B') and "A,,B" keeps an empty '' item.
                            var values = info.Value.Split(new char[] { ',' }).Select(str => "'" + str.Replace("'", "''") + "'").ToList<string>();
                            condition = string.Format("IN ({0})", string.Join(",", values));

                        }
                        else if (info.Condition.ToLower() == "notin")
                        {
                            // Same list building as the IN branch, with NOT IN. For example, "x,y"
                            // gives NOT IN ('x','y').
                            var values = info.Value.Split(new char[] { ',' }).Select(str => "'" + str.Replace("'", "''") + "'").ToList<string>();
                            condition = string.Format("NOT IN ({0})", string.Join(",", values));
                        }
                        else if (info.Condition.ToLower() == "like")
                        {
                            // Value goes through ReplaceSqlInjectChar and is wrapped in % on both
                            // sides for a contains match. string.Join with a single string returns
                            // that string unchanged, so "abc" gives LIKE '%abc%'.
                            condition = string.Format("LIKE '%{0}%'", string.Join(",", info.Value.ReplaceSqlInjectChar()));
                        }
                        else if (info.Condition.ToLower() == "notlike")
                        {
                            condition = string.Format("NOT LIKE '%{0}%'", string.Join(",", info.Value.ReplaceSqlInjectChar()));
                        }
                        else if (info.Condition.ToLower() == "between")
                        {

                            // Only the Number and DateTime data types build a clause here. For any
                            // other data type, condition stays an empty string.
                            if (info.DataType == FieldAbstractDataType.Number)
                            {
                                if (!string.IsNullOrWhiteSpace(info.Value) && !string.IsNullOrWhiteSpace(info.MaxValue))
                                {
                                    info.MaxValue = Math.Ceiling(Convert.ToDouble(info.MaxValue)).ToString();
                                    condition = string.Format("  BETWEEN {0} AND {1}", Convert.ToDouble(info.Value), info.MaxValue);
                                }
                                else if (!string.IsNullOrWhiteSpace(info.Value))
                                {
                                    // With only a lower bound, the value is written as a quoted
                                    // literal with doubled quotes. For example, "10" gives "  >=
                                    // '10'".
                                    condition = string.Format("  >= '{0}'", info.Value.Replace("'", "''"));
                                }
                                else if (!string.IsNullOrWhiteSpace(info.MaxValue))
                                {
                                    // With only an upper bound, the number is written unquoted and
                                    // not rounded. For example, "5.5" gives "  <= 5.5".
                                    condition = string.Format("  <= {0}", Convert.ToDouble(info.MaxValue));
                                }
                            }
                            else if (info.DataType == FieldAbstractDataType.DateTime)
                            {
                                // Both date bounds are rewritten in place on the caller's object.
                                // Once this method has run, the list holds the converted text
                                // rather than what was entered.
                                if (!string.IsNullOrWhiteSpace(info.Value))
                                {
                                    // The lower bound is first moved back one day and then passed
                                    // through ToLateNight and ToCommonFormat. It therefore goes
                                    // through the same conversion as the upper bound, but one day
                                    // earlier.
                                    info.Value = Convert.ToDateTime(info.Value).AddDays(-1).ToLateNight().ToCommonFormat();
                                }

                                if (!string.IsNullOrWhiteSpace(info.MaxValue))
                                {
                                    info.MaxValue = Convert.ToDateTime(info.MaxValue).ToLateNight().ToCommonFormat();
                                }

                                // The checks below read the already rewritten strings. Both bounds
                                // give a BETWEEN with quoted dates, and a single bound gives an
                                // open-ended >= or <= comparison.
                                if (!string.IsNullOrWhiteSpace(info.Value) && !string.IsNullOrWhiteSpace(info.MaxValue))
                                {
                                    condition = string.Format(" BETWEEN '{0}' AND '{1}'", info.Value, info.MaxValue);
                                }
                                else if (!string.IsNullOrWhiteSpace(info.Value))
                                {
                                    condition = string.Format("  >= '{0}'", info.Value);
                                }
                                else if (!string.IsNullOrWhiteSpace(info.MaxValue))
                                {
                                    condition = string.Format("  <= '{0}'", info.MaxValue);
                                }
                            }

                        }
                        else
                        {
                            // Every operator that is not one of the named words must be one of the
                            // nine comparison symbols. Anything else, such as "contains", throws
                            // ArgumentException for the whole list.
                            if (!IsComparisonOperator(info.Condition))
                            {
                                throw new ArgumentException("Condition", "advancedConditionList");
                            }
                            // The operator text is used as given, without trimming, and Value is
                            // quoted after ReplaceSqlInjectChar. For example, Condition ">=" and
                            // Value "abc" give ">= 'abc' ".
                            condition = string.Format("{0} '{1}' ", info.Condition, info.Value.ReplaceSqlInjectChar());
                        }
                        // Fixed fields go into custormCondition. Fields marked IsDynamic go into
                        // dycondition, which SelectServiceExportList sends as a separate
                        // parameter.
                        if (!info.IsDynamic)
                        {
                            // Known names are matched in lower case and mapped to aliased columns
                            // or subqueries. The aliases a, b, d, x, z and sq must exist in the
                            // query that receives this text.
                            switch (info.FieldName.ToLower())
                            {
                                case "interunitname":
                                    custormCondition.WriteLine(string.Format(" AND b.name {0}", condition));
                                    break;
                                case "servicestate":
                                    custormCondition.WriteLine(string.Format(" AND a.Classification1 {0}", condition));
                                    break;
                                case "lastexectime":
                                    custormCondition.WriteLine(string.Format(" AND a.LastExecTime {0}", condition));
                                    break;
                                case "linkmanname":
                                    custormCondition.WriteLine(string.Format(" AND z.name {0}", condition));
                                    break;
                                case "excutorname":
                                    custormCondition.WriteLine(string.Format(" AND d.name {0}", condition));
                                    break;
                                case "departmentname":
                                    custormCondition.WriteLine(string.Format(" AND x.name {0}", condition));
                                    break;
                                case "assistorname":
                                    // Filters on assistor names through a subquery: services whose
                                    // TypeID is listed as a CoServiceTypeID for a matching
                                    // employee. The clause is applied to e.Name.
                                    custormCondition.WriteLine(string.Format(" AND a.typeId in(SELECT distinct s.CoServiceTypeID FROM dbo.CRM_Employee e INNER JOIN  dbo.CRM_ServiceAssistor s ON e.TypeID = s.AssistorTypeID where e.Name {0}) ", condition));
                                    break;
                                case "questionclassification":
                                    custormCondition.WriteLine(string.Format(" AND sq.name {0}", condition));
                                    break;
                                case "qualityname":
                                    custormCondition.WriteLine(string.Format(" AND a.quality {0}", condition));
                                    break;
                                case "feename":
                                    custormCondition.WriteLine(string.Format(" AND a.feetype {0}", condition));
                                    break;
                                case "combox1name":
                                    custormCondition.WriteLine(string.Format(" AND a.combox1 {0}", condition));
                                    break;
                                case "combox2name":
                                    custormCondition.WriteLine(string.Format(" AND a.combox2 {0}", condition));
                                    break;
                                case "commodity_serialnumber":
                                    // All commodity_ cases keep services whose TypeID has a
                                    // matching CRM_SalesCoCommodity row with CoType=5. Some cases
                                    // join CRM_Commodity, or its classification table, to test a
                                    // catalog column instead of a line column.
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity AS A LEFT JOIN CRM_Commodity AS B ON A.CommodityTypeID=B.TypeID Where A.CoType=5 And B.[SerialNumber] {0}) ", condition));
                                    break;
                                case "commodity_name":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity AS A LEFT JOIN CRM_Commodity AS B ON A.CommodityTypeID=B.TypeID Where A.CoType=5 And B.[name] {0}) ", condition));
                                    break;
                                case "commodity_qty":
                                    // The quantity, price, sum, discount, tax, num, date and text
                                    // cases test the CRM_SalesCoCommodity row itself, so no join
                                    // is needed.
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And qty {0} )", condition));
                                    break;
                                case "commodity_price":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And price {0} )", condition));
                                    break;
                                case "commodity_sum":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And sum {0} )", condition));
                                    break;
                                case "commodity_field1":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity AS A LEFT JOIN CRM_Commodity AS B ON A.CommodityTypeID=B.TypeID Where A.CoType=5 And B.[field1] {0}) ", condition));
                                    break;
                                case "commodity_unit":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity AS A LEFT JOIN CRM_Commodity AS B ON A.CommodityTypeID=B.TypeID Where A.CoType=5 And B.[unit] {0}) ", condition));
                                    break;
                                case "commodity_note":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity AS A Where A.CoType=5 And A.[note] {0} )", condition));
                                    break;
                                case "commodity_classification1":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity AS A LEFT JOIN CRM_Commodity AS B ON A.CommodityTypeID=B.TypeID inner join CRM_CommodityClassification1 c on c.id=b.Classification1  Where A.CoType=5 And c.[name] {0} )", condition));
                                    break;
                                case "commodity_discountprice":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [DiscountPrice] {0}) ", condition));
                                    break;
                                case "commodity_discount":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [Discount] {0}) ", condition));
                                    break;
                                case "commodity_discountsum":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [DiscountSum] {0}) ", condition));
                                    break;
                                case "commodity_taxrate":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [TaxRate] {0}) ", condition));
                                    break;
                                case "commodity_taxprice":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [TaxPrice] {0}) ", condition));
                                    break;
                                case "commodity_taxsum":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [TaxSum] {0}) ", condition));
                                    break;
                                case "commodity_tax":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [Tax] {0}) ", condition));
                                    break;
                                case "commodity_num1":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [Num1] {0}) ", condition));
                                    break;
                                case "commodity_num2":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [Num2] {0}) ", condition));
                                    break;
                                case "commodity_num3":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [Num3] {0}) ", condition));
                                    break;
                                case "commodity_date1":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [Date1] {0}) ", condition));
                                    break;
                                case "commodity_date2":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [Date2] {0}) ", condition));
                                    break;
                                case "commodity_text1":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [Text1] {0}) ", condition));
                                    break;
                                case "commodity_text2":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [Text2] {0}) ", condition));
                                    break;
                                case "commodity_text3":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [Text3] {0}) ", condition));
                                    break;
                                case "commodity_text4":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [Text4] {0}) ", condition));
                                    break;
                                case "commodity_text5":
                                    custormCondition.WriteLine(string.Format(" AND a.TypeID IN (SELECT CoSalesTypeID FROM CRM_SalesCoCommodity  Where CoType=5 And [Text5] {0}) ", condition));
                                    break;
                                default:
                                    // Any other fixed field is used as a column of alias a under
                                    // its own name. IsColumnName has already checked that the name
                                    // has no spaces, dots or quotes.
                                    custormCondition.WriteLine(string.Format(" AND a.{0} {1}", info.FieldName, condition));
                                    break;
                            }
                        }
                        else
                        {
                            dycondition.WriteLine(string.Format(" AND a.{0} {1}", info.FieldName, condition));//附加表需要字段区分，数据库是根据索引检索的
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Accepts only letters, digits, '_', '@', '#' and '$'. char.IsLetterOrDigit also accepts
        /// non-Latin letters. For example, "Combox1" passes, while "a.Name" and "x y" fail. An
        /// empty string passes All, but the caller has already rejected blank names.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            return name.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$');
        }

        private static bool IsComparisonOperator(string op)
        {
            // The operator is trimmed before matching, so " >= " is accepted. The caller still
            // writes the untrimmed text into the clause.
            switch (op.Trim())
            {
                case "=":
                case ">":
                case "<":
                case ">=":
                case "<=":
                case "<>":
                case "!=":
                case "!<":
                case "!>":
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        /// <summary>
        /// 根据服务TypeId获取服务处理详细
        /// </summary>
        /// <param name="typeId">服务TypeId</param>
        public DataTable SelectProcessByID(string typeId)
        {
            try
            {
                // Returns the single process record matching typeId, with status, creator, service
                // employee and quality names looked up through left joins. The name columns are
                // null when no matching row exists.
                string strSQL = @"SELECT A.*,B.Name as StatusName,C.Name AS CreatorName,D.Name AS	ServiceEmployeeName,f.name as QualityName FROM CRM_ServiceProcess AS A
									LEFT JOIN CRM_ServiceManageClass1 AS B ON A.ServiceStatus = B.[ID]
									LEFT JOIN CRM_Employee AS C ON A.CreatorTypeID = C.TypeID
									LEFT JOIN CRM_Employee AS D ON A.ServiceEmployeeTypeID = D.TypeID
                                    LEFT JOIN CRM_ServiceManageQuality As f on f.ID = A.quality
									WHERE A.typeId= @ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSQL))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.String, typeId);
                    // The first result table is returned. It is empty when no process has this
                    // TypeID.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is passed through as is. Only other exceptions are logged and
                // turned into a ProgramException, which keeps just the message text.
                throw;
            }
            catch (DbException ex)
            {
                // A DbException is logged with the data-access resource message and the full
                // exception text before being wrapped.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加服务处理详细
        /// </summary>
        /// <param name="userTypeId">操作人员TypeID</param>
        /// <param name="processInfo">服务处理记录</param>
        public void InsertServiceProcess(string userTypeId, ServiceProcessInfo processInfo, out string processTypeId)
        {
            try
            {
                // A null status is stored as 0. The creator and creation time are overwritten on
                // the caller's processInfo object, so any values it held before are replaced.
                processInfo.ServiceStatus = processInfo.ServiceStatus.HasValue ? processInfo.ServiceStatus : 0;
                processInfo.CreatorTypeID = userTypeId;
                processInfo.CreateDate = DateTime.Now;

                // The stored procedure inserts the record and reports the new TypeID through the
                // @chvTypeID output parameter. It reports success through its return value.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceProcessAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, processInfo.Description);
                    DbInstance.AddInParameter(cmd, "@dtResponseDate", DbType.DateTime, processInfo.ResponseDate);
                    DbInstance.AddInParameter(cmd, "@dtCreateDate", DbType.DateTime, processInfo.CreateDate);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, processInfo.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@chvServiceTypeID", DbType.String, processInfo.ServiceTypeID);
                    DbInstance.AddInParameter(cmd, "@nStatus", DbType.Int32, processInfo.ServiceStatus);
                    DbInstance.AddInParameter(cmd, "@chvServiceResult", DbType.String, processInfo.ServiceResult);
                    DbInstance.AddInParameter(cmd, "@chvServiceEmployeeTypeID", DbType.String, processInfo.ServiceEmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@nQuality", DbType.Int32, processInfo.ServiceQuality);
                    // The output TypeID is read back as a string of at most 30 characters.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    DbInstance.AddParameter(cmd, "@return", DbType.String, ParameterDirection.ReturnValue, "", DataRowVersion.Current, null);
                    DbInstance.ExecuteNonQuery(cmd);

                    // A return value of "1" means the insert succeeded and the new TypeID is taken
                    // from the output parameter. Any other return value yields an empty
                    // processTypeId and no exception.
                    if (cmd.Parameters["@return"].Value.ToString() == "1")
                    {
                        processTypeId = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                    }
                    else
                    {
                        processTypeId = string.Empty;
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除服务处理详细
        /// </summary>
        /// <param name="processTypeId">TypeId</param>
        public void DeleteServiceProcess(string processTypeId)
        {
            try
            {
                // Deletes by the process record's own TypeID. An ID that matches no row changes
                // nothing and is not reported.
                string strSQL = @"DELETE   FROM CRM_ServiceProcess WHERE TypeID=@TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSQL))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, processTypeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据服务ID获取服务记录
        /// </summary>
        /// <param name="serviceTypeId">服务记录ID</param>
        public DataTable SelectServiceProcessList(string serviceTypeId)
        {

            try
            {
                // Lists every process record of one service, newest CreateDate first, with the
                // same name lookups as SelectProcessByID.
                string strSQL = @"SELECT A.*,B.Name as StatusName,C.Name AS CreatorName,D.Name AS	ServiceEmployeeName,f.name as QualityName  FROM CRM_ServiceProcess AS A
									LEFT JOIN CRM_ServiceManageClass1 AS B ON A.ServiceStatus = B.[ID]
									LEFT JOIN CRM_Employee AS C ON A.CreatorTypeID = C.TypeID
									LEFT JOIN CRM_Employee AS D ON A.ServiceEmployeeTypeID = D.TypeID
                                    LEFT JOIN CRM_ServiceManageQuality As f on f.ID = A.quality
									WHERE A.ServiceTypeID = @TypeID
                                    ORDER BY a.CreateDate DESC";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSQL))
                {
                    // The service ID goes through ReplaceSqlInjectChar before being bound as a
                    // parameter, so the bound value is the converted text.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, serviceTypeId.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 导出服务管理列表查询
        /// </summary>
        /// <param name="userTypeId">TypeID</param>
        /// <param name="filter">过滤条件</param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="returnAll">是否全量返回</param>
        public DataTable SelectServiceExportList(string userTypeId, ZalvoLio.Model.ServiceFilter filter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // A null or empty Interunit becomes an empty string on the caller's filter. Any
                // other value is replaced by its ReplaceSqlInjectChar result.
                filter.Interunit = !string.IsNullOrEmpty(filter.Interunit) ? filter.Interunit.ReplaceSqlInjectChar() : string.Empty;
                StringWriter custormCondition, dycondition;
                // The filter text is built before the command is created. An invalid field name or
                // operator therefore throws ArgumentException, which the general catch below logs
                // as an unknown error and wraps. Date conditions in filter.AdvancedConditionList
                // are rewritten in place by this call.
                GetMoreFilterStr(filter.AdvancedConditionList, out custormCondition, out dycondition);
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceManageList"))
                {
                    // A blank keyword is sent as an empty string rather than null.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Key) ? string.Empty : filter.Key.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
                    DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
                    DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, userTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@chvCommodityName", DbType.String, filter.ServiceProduct);
                    // The two text fragments from GetMoreFilterStr are sent as string parameters.
                    // Each is empty when no condition applied.
                    DbInstance.AddInParameter(cmd, "@chvCustormCondition ", DbType.String, custormCondition.ToString());
                    DbInstance.AddInParameter(cmd, "@DynamicFields ", DbType.String, dycondition.ToString());
                    DbInstance.AddInParameter(cmd, "@nStatus", DbType.String, filter.ProcessState);
                    DbInstance.AddInParameter(cmd, "@FeeType", DbType.Int32, filter.FeeType);
                    DbInstance.AddInParameter(cmd, "@chvSortOrder ", DbType.String, filter.SortField);
                    // The page number, page size and returnAll flag are passed to the procedure
                    // unchanged; no range check happens here.
                    DbInstance.AddInParameter(cmd, "@nPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@nPageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    DbInstance.AddInParameter(cmd, "@ProductStyle ", DbType.String, filter.ProductStyle);// 产品线 类型
                    // @isSelectOther is always sent as 1. A null IsMySelf is sent as false.
                    DbInstance.AddInParameter(cmd, "@isSelectOther", DbType.Int32, 1);
                    DbInstance.AddInParameter(cmd, "@isMySelf", DbType.Boolean, filter.IsMySelf.HasValue ? filter.IsMySelf.Value : false);
                    // Only the first table of the procedure's result set is returned.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 插入服务提醒
        /// </summary>
        /// <param name="userTypeId">处理人TypeID</param>
        /// <param name="msg">消息</param>
        /// <param name="receiverLst">接收者</param>
        public void InsertRemindMessage(string userTypeId, ServiceRemindMessageInfo msg, string[] receiverLst)
        {
            try
            {
                // Builds an XML list of receivers for the procedure, skipping blank entries. For
                // example, ["E1", "", "E2"] gives <Root><Receiver TypeID="E1"/><Receiver
                // TypeID="E2"/></Root>. An empty array gives <Root></Root>. A null array makes
                // LINQ throw ArgumentNullException, which ends up as a ProgramException.
                string receivers = string.Format("<Root>{0}</Root>", string.Join("", receiverLst.Where(str => !string.IsNullOrWhiteSpace(str)).Select(str => "<Receiver TypeID=\"" + str + "\"/>")));
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ServiceNoticeAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@chvServiceTypeID", System.Data.DbType.String, msg.ServiceTypeID);
                    DbInstance.AddInParameter(cmd, "@chvSubject", System.Data.DbType.String, msg.RemindSubject.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@nClassification1", System.Data.DbType.Int32, msg.RemindType);
                    DbInstance.AddInParameter(cmd, "@nNoticeYear", System.Data.DbType.Int32, msg.RemindYear);
                    DbInstance.AddInParameter(cmd, "@nNoticeMonth", System.Data.DbType.Int32, msg.RemindMonth);
                    DbInstance.AddInParameter(cmd, "@nNoticeDay", System.Data.DbType.Int32, msg.RemindDay);
                    DbInstance.AddInParameter(cmd, "@nNoticeWeek", System.Data.DbType.Int32, msg.RemindWeekSpace);
                    // The reminder hour is always sent as 0.
                    DbInstance.AddInParameter(cmd, "@nNoticeHour", DbType.Int32, 0);
                    DbInstance.AddInParameter(cmd, "@nClassification2", System.Data.DbType.Int32, msg.State);
                    DbInstance.AddInParameter(cmd, "chvInterunitTypeID", System.Data.DbType.String, msg.CoInterunitTypeID);
                    DbInstance.AddInParameter(cmd, "@chvDescription", System.Data.DbType.String, msg.MsgContent);
                    // The creation time is the local server time when the call is made, not a
                    // value taken from msg.
                    DbInstance.AddInParameter(cmd, "@dtCreateDate", System.Data.DbType.DateTime, DateTime.Now);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", System.Data.DbType.String, userTypeId);
                    DbInstance.AddInParameter(cmd, "@ReceiverXML", System.Data.DbType.String, receivers);
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 30);
                    DbInstance.ExecuteNonQuery(cmd);
                    // The new reminder TypeID from the output parameter is written back into
                    // msg.RemindTypeID. The caller reads the result from msg, because the method
                    // returns nothing.
                    msg.RemindTypeID = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
