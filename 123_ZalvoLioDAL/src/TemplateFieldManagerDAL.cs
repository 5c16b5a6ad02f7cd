/*
 * Reads and updates the field-template settings of CRM business objects. Most queries go to
 * CRM_ConstDefineCusSetting, and dynamic form fields come from CRM_CustomHtml joined to
 * CRM_CustomConfigNew. Each method builds its SQL text, binds its values as DbInstance parameters,
 * runs the command, and returns a DataTable, a single value or an open reader. Optional filters
 * add WHERE clauses, and optional key lists expand into numbered parameters whose names must match
 * between the text-building and binding steps. Every method handles errors the same way:
 * CrmCustomException passes through unchanged, and other failures are logged and rethrown as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Data.Common;
using System.Linq;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// The class declares no fields, so each method call is independent apart from what DbInstance
    /// and Logger keep between calls.
    /// </summary>
    public class TemplateFieldManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 返回字段模板中的字段列表
        /// </summary>
        public DataTable SelectFieldList(FieldTemplateListQueryFilter filter,IEnumerable<string> excludeKeys)
        {
            DataTable dt;

            try
            {
                StringBuilder sbSql = new StringBuilder(512);
                // Every query in this method is limited to one business object; the @objectType
                // value is bound below from CrmBizObjectTypeDBMap.ToDBString.
                sbSql.Append("SELECT * FROM [CRM_ConstDefineCusSetting] WHERE [CoObject] = @objectType");

                // A null TemplateId returns rows from all templates of the object; the same null
                // check decides below whether @coTempletID is bound, so the two checks must stay
                // in step.
                if (filter.TemplateId != null)
                {
                    sbSql.Append(" AND [CoTempletID]=@coTempletID");
                }

                // Any other FieldType value adds no isSysData condition, so both system and expand
                // fields are returned.
                if (filter.FieldType == FieldTemplateFieldType.SysField)
                {
                    sbSql.Append(" AND [isSysData]=1");
                }
                else if (filter.FieldType == FieldTemplateFieldType.ExpandField)
                {
                    sbSql.Append(" AND [isSysData]=0");
                }
                
                // Each usage type narrows the rows by its own display flags; a usage type not
                // listed here adds no condition. Every appended clause starts with a space so it
                // joins the previous text.
                if (filter.TemplateUsedType == FieldTemplateUsedType.DetailsUiUsed)
                {
                    sbSql.Append(" AND isShowInAdd=1 AND IsShow=1 AND Flag<>2 AND isDetail=0");
                }
                else if (filter.TemplateUsedType == FieldTemplateUsedType.Form)
                {
                    sbSql.Append(" AND isDetail=0");
                }
                else if (filter.TemplateUsedType == FieldTemplateUsedType.Print || filter.TemplateUsedType == FieldTemplateUsedType.Export)
                {
                    sbSql.Append(" AND isShowInAdd=1 AND isDetail=0");
                }
                //Bug #48223 客户查重的条件未排除无需精炼查询的字段
                else if(filter.TemplateUsedType == FieldTemplateUsedType.RelateExtractive)
                {
                    sbSql.Append(" AND isShowInAdd=1 ");
                }

                //Bug #260879 有些字段不需要，比如公司为客户增加精确条件
                List<string> excludeList = null;
                // The keys are copied to a list once, so the index used in each parameter name
                // matches the value bound at that index. Example: excludeKeys {"A","B"} appends "
                // AND TagObjectName<>@excludeKey0 AND TagObjectName<>@excludeKey1", which are
                // bound to "A" and "B".
                if (excludeKeys != null && excludeKeys.Count() > 0)
                {
                    excludeList = excludeKeys.ToList();
                    for (int i = 0; i < excludeList.Count; i++)
                    {
                        sbSql.AppendFormat(" AND TagObjectName<>@excludeKey{0}", i);
                    }
                }


                // ORDER BY must be appended after every WHERE condition, so any new filter has to
                // be added above this line.
                sbSql.Append(" Order BY [SortOrder] ASC");

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sbSql.ToString()))
                {
                    DbInstance.AddInParameter(dbCommand, "objectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CobjectType));
                    if (filter.TemplateId != null)
                        DbInstance.AddInParameter(dbCommand, "coTempletID", DbType.String, filter.TemplateId.Value);
                    if (excludeList != null)
                    {
                        // A null key is bound as an empty string, so no parameter in the text is
                        // left without a value.
                        for (int i = 0; i < excludeList.Count; i++)
                            DbInstance.AddInParameter(dbCommand, "excludeKey" + i, DbType.String, excludeList[i] ?? "");
                    }

                    // Only the first result set is read; the batch holds a single SELECT.
                    dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];                    
                }
            }
            catch (CrmCustomException crmex)
            {
                // Placed before the general catch so that CRM custom exceptions reach the caller
                // unchanged instead of being logged and wrapped.
                throw;
            }
            catch (DbException dbe)
            {
                // The log receives the full exception text, but the rethrown ProgramException
                // carries only the message, so the original stack is kept only in the log.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

            return dt;
        }

        public DataTable SelectFieldNameDicts(FieldTemplateFilterBase filter, IEnumerable<string> limitKeys)
        {
            // Returns only the name, display value, old name and table field columns. An optional
            // key list restricts the rows by the column named by filter.FieldTemplateKeyType.
            DataTable dt;

            try
            {
                // The verbatim string ends in whitespace and the template clause ends with a
                // space, so the AND appended below is separated from the text before it whether or
                // not TemplateId is set.
                string strSql = @"
                    SELECT TagObjectName,TagObjectValue,OldTagObjectName,CoTableField FROM 
	                    [CRM_ConstDefineCusSetting] 
                    WHERE 
	                    [CoObject] = @objectType
                        " + (filter.TemplateId != null ? "AND [CoTempletID]=@coTempletID " : "");

                //Bug #27054 过滤特定字段
                List<string> limitList = null;
                if (limitKeys != null && limitKeys.Count() > 0)
                {
                    limitList = limitKeys.ToList();
                    // The enum member's name becomes the column name in the SQL, so
                    // FieldTemplateKeyType names must match column names. Example: three keys
                    // produce "AND <name> IN(@limitKey0,@limitKey1,@limitKey2)". The query has no
                    // ORDER BY, so the row order is not fixed.
                    strSql += "AND " + filter.FieldTemplateKeyType.ToString() + " IN(" + String.Join(",", limitList.Select((k, i) => "@limitKey" + i)) + ")";
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "objectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CobjectType));
                    if (filter.TemplateId != null)
                        DbInstance.AddInParameter(dbCommand, "coTempletID", DbType.String, filter.TemplateId.Value);
                    if (limitList != null)
                    {
                        for (int i = 0; i < limitList.Count; i++)
                            DbInstance.AddInParameter(dbCommand, "limitKey" + i, DbType.String, limitList[i] ?? "");
                    }

                    dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException crmex)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

            return dt;
        }

        public DataTable SelectsFieldRange(FieldTemplateFilterBase filter, IEnumerable<string> limitKeys)
        {
            // Works like SelectFieldNameDicts but returns every column and always matches the
            // limit keys against TagObjectName, whatever the filter's key type.
            DataTable dt;
            try
            {
                string strSql = @"
                    SELECT * FROM 
	                    [CRM_ConstDefineCusSetting] 
                    WHERE 
	                    [CoObject] = @objectType
                        " + (filter.TemplateId != null ? "AND [CoTempletID]=@coTempletID " : "");

                //Bug #27054 过滤特定字段
                List<string> limitList = null;
                if (limitKeys != null && limitKeys.Count() > 0)
                {
                    limitList = limitKeys.ToList();
                    // An empty or null key list adds no IN clause, so every field of the object
                    // and template is returned rather than none.
                    strSql += "AND TagObjectName IN(" + String.Join(",", limitList.Select((k, i) => "@limitKey" + i)) + ")";
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "objectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CobjectType));
                    if (filter.TemplateId != null)
                        DbInstance.AddInParameter(dbCommand, "coTempletID", DbType.String, filter.TemplateId.Value);
                    if (limitList != null)
                    {
                        for (int i = 0; i < limitList.Count; i++)
                            DbInstance.AddInParameter(dbCommand, "limitKey" + i, DbType.String, limitList[i] ?? "");
                    }

                    dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException crmex)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

            return dt;
        }

        /// <summary>
        /// 获取动态字段
        /// </summary>
        public DataTable SelectDynamicFields(FieldTemplateListQueryFilter filter)
        {
            DataTable dt;

            try
            {
                // Partner objects read PartnerField form definitions; every other object type
                // reads CustomField definitions.
                FormFieldType formFieldType;
                switch (filter.CobjectType)
                {
                    case CrmBizObjectType.Partner://客户
                        formFieldType = FormFieldType.PartnerField;
                        break;
                    default:
                        formFieldType = FormFieldType.CustomField;//其它类型字段
                        break;
                }
                

                StringBuilder sbSql = new StringBuilder(512);
                // Columns are aliased to the CRM_ConstDefineCusSetting column names so callers can
                // treat these rows like template fields. Constants fill the columns that have no
                // source, CoObject is the literal 'interunit' for every object type, and IsDynamic
                // = 1 marks rows from this query.
                sbSql.Append(@"SELECT b.ID,
		                            b.Name AS TagObjectName ,
                                    b.DisplayName AS TagObjectValue ,
                                    'interunit' AS CoObject ,
                                    b.DisplayName AS OldTagObjectName ,
                                    b.Name AS CoTableField ,
                                    b.IsShow ,
                                    1 AS CanEdit ,
                                    100000000 AS SortOrder ,
                                    IsSecrecy ,
                                    CoTempletID ,
                                    0 AS isSysData ,
                                    b.isShowInAdd ,
                                    b.isAllowNull ,
                                    0 AS Flag ,
                                    0 AS IsDefault ,
                                    ShowType ,
                                    b.DefaultValueArray ,
                                    b.isDetail ,
                                    b.Digital ,
                                    styleClass ,
                                    getValueFlag ,
                                    clickFunction ,
                                    valueChangeFunc ,
                                    a.ID AS FormID,
                                    1 as IsDynamic
                            FROM    dbo.CRM_CustomHtml AS a
                                    LEFT JOIN dbo.CRM_CustomConfigNew AS b ON a.ID = b.ConfigType
                            WHERE   a.FieldType = @FieldType
                                    AND a.CoTemplateID = @TemplateId");
                // With the LEFT JOIN, a form with no config rows still yields one row with null b
                // columns. The b.isShowInAdd=1 conditions drop such rows for Print, Export and
                // DetailsUiUsed. Other usage types, including Form, get every joined row.
                if (filter.TemplateUsedType == FieldTemplateUsedType.Print || filter.TemplateUsedType == FieldTemplateUsedType.Export)
                {
                    sbSql.Append(" AND b.isShowInAdd=1 AND b.isDetail=0 ");
                }
                else if (filter.TemplateUsedType == FieldTemplateUsedType.DetailsUiUsed)
                {
                    sbSql.Append(" AND b.isShowInAdd=1 AND b.IsShow=1 AND  b.isDetail=0 ");
                }

                sbSql.Append(" ORDER BY b.ID ASC;");

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sbSql.ToString()))
                {
                    // The enum value is bound as an Int32 to match a.FieldType.
                    DbInstance.AddInParameter(dbCommand, "FieldType", DbType.Int32, formFieldType);
                    DbInstance.AddInParameter(dbCommand, "TemplateId", DbType.Int32, filter.TemplateId);
                    dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException crmex)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

            return dt;
        }


        /// <summary>
        /// Sends the whole settings XML, the object's database string and the template id to the
        /// stored procedure spCRM_UpdateFormFieldSetting. Which rows change is decided by the
        /// procedure, and nothing is returned to the caller.
        /// </summary>
        public void UpdateFieldSetting(CrmBizObjectType objectType, int templateid, string settingXML)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_UpdateFormFieldSetting"))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectType));
                    DbInstance.AddInParameter(dbCommand, "@TemplateId", DbType.Int32, templateid);
                    DbInstance.AddInParameter(dbCommand, "@SettingXML", DbType.String, settingXML);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException crmex)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public String SelectDisplayNameByField(String tagObjectName, int coTempletId = 1)
        {

            try
            {
                
                // The lookup is by TagObjectName within one template, defaulting to template 1,
                // and does not filter by CoObject, so if several objects share the name, the first
                // row returned is used.
                String strSql = "select TagObjectValue from CRM_ConstDefineCusSetting where TagObjectName=@tagObjectName and CoTempletID=@tempId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@tagObjectName", DbType.String, tagObjectName);
                    DbInstance.AddInParameter(dbCommand, "@tempId", DbType.Int32, coTempletId);
                    DataTable dtretv = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (dtretv.Rows.Count > 0)
                    {
                        // DBNull.ToString() yields an empty string, so a null display value and a
                        // missing row both give "".
                        return dtretv.Rows[0]["TagObjectValue"].ToString();
                    }

                    return "";

                }

            }
            catch (CrmCustomException crmex)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public String SelectDisplayNameByField(String coObject, String field, int coTempletId = 1)
        {

            try
            {

                // Unlike the other overload, this one matches a raw CoObject string passed by the
                // caller, not a mapped CrmBizObjectType, and matches on CoTableField instead of
                // TagObjectName.
                String strSql = "select TagObjectValue from CRM_ConstDefineCusSetting where CoObject=@coObject and CoTableField=@coTableField and CoTempletID=@tempId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@coObject", DbType.String, coObject);
                    DbInstance.AddInParameter(dbCommand, "@coTableField", DbType.String, field);
                    DbInstance.AddInParameter(dbCommand, "@tempId", DbType.Int32, coTempletId);
                    DataTable dtretv = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (dtretv.Rows.Count > 0)
                    {
                        return dtretv.Rows[0]["TagObjectValue"].ToString();
                    }

                    return "";

                }

            }
            catch (CrmCustomException crmex)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public int SelectExpandFieldIDByField(string configType, String tagObjectName, int coTempletId = 1)
        {
            try
            {
                // Returns the setting row's ID for an object, field name and template, defaulting
                // to template 1; only the first matching row is used.
                String strSql = "select ID from CRM_ConstDefineCusSetting where CoObject=@configType and TagObjectName=@tagObjectName and CoTempletID=@coTempletId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@configType", DbType.String, configType);
                    DbInstance.AddInParameter(dbCommand, "@tagObjectName", DbType.String, tagObjectName);
                    DbInstance.AddInParameter(dbCommand, "@coTempletId", DbType.Int32, coTempletId);
                    DataTable dtretv = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (dtretv.Rows.Count > 0)
                    {
                        // A row whose ID is null makes Convert.ToInt32 throw, and the catch
                        // clauses below then handle that exception.
                        return Convert.ToInt32(dtretv.Rows[0]["ID"]);
                    }


                    // A missing row is reported by throwing instead of returning a sentinel ID;
                    // because the throw is inside the try, it passes through the catch clauses
                    // below before reaching the caller.
                    throw new ProgramException(UILang.CrmCommon.EXPENDFIELD_NOTEXIST);

                }

            }
            catch (CrmCustomException crmex)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public IDataReader SelectSecrecyFields(CrmBizObjectType biztype,int templateid)
        {
            try
            {
                // Collects the CoTableField names flagged IsSecrecy=1 for one object and template.
                string strSql = @"SELECT CoTableField FROM dbo.CRM_ConstDefineCusSetting WHERE CoObject=@CoObject AND CoTempletID=@CoTempletID AND IsSecrecy=1";

                //客户额外查询扩展字段
                if (biztype == CrmBizObjectType.Partner)
                {
                    // For Partner, UNION ALL adds the secret extended field names from
                    // CRM_CustomConfigNew for the same template under the same column name, so one
                    // reader returns both kinds. UNION ALL does not remove duplicate names.
                    strSql += @" 
                        UNION ALL SELECT a.Name AS CoTableField FROM dbo.CRM_CustomConfigNew AS a
                        INNER JOIN dbo.CRM_CustomHtml AS b  ON a.ConfigType=b.ID AND b.FieldType=19 AND CoTemplateID=@CoTempletID
                        WHERE a.IsSecrecy=1;";
                }

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(biztype));
                    // @CoTempletID appears in both halves of the union but is bound once, because
                    // the same parameter serves every reference in the batch.
                    DbInstance.AddInParameter(dbCmd, "@CoTempletID", DbType.Int32, templateid);

                    // The open IDataReader is returned directly rather than loaded into a
                    // DataTable, so the caller reads from it and must close it.
                    return DbInstance.ExecuteReader(dbCmd);
                }
            }
            catch (CrmCustomException crmex)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

    }
}
