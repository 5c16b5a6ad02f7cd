/*
 * Reads, writes and deletes custom form values. These values live in per-form SQL Server tables
 * named by appending a form ID to dbo.CRM_CustomTable for master rows or dbo.CRM_CustomTableDetail
 * for detail rows. The read and delete methods build that table name inside a T-SQL batch and
 * check that the table exists. They then run the real statement through sp_executesql with the
 * business-object type and ID as parameters, so a missing table yields no result set rather than
 * an error. Writes go through two stored procedures, and the mobile readers add a second query
 * that joins the table's columns to configured display names and types. Every method shares one
 * error path: custom exceptions pass through, and anything else is logged and rethrown as
 * ProgramException.
 */
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 表单值管理数据操作类
    /// </summary>
    public class FormValueManageDAL : CrmDalBase
    {
        #region 表单值管理

        /// <summary>
        /// 查询表单对应的业务对象的值(客户，产品及联系人，订单等)
        /// </summary>
        /// <param name="fieldtype">表单类型</param>
        /// <param name="templateid">表单模采ID</param>
        /// <param name="coObjectId">客户或客户或产品或订单TypeID</param>
        /// <param name="datatype">客户或客户或产品或订单</param>
        /// <returns>表单值表</returns>
        public DataTable SelectValue(FormFieldType fieldtype, Int32
            templateid, string coObjectId, FormDataType datatype)
        {
            try
            {
                // The form ID is looked up in dbo.CRM_CustomHtml by form type and template ID, so
                // the caller does not need to know it; for example, ID 12 gives
                // dbo.CRM_CustomTable12. If no row matches, @FormID stays NULL, the concatenated
                // name is NULL under default settings, OBJECT_ID returns NULL and the IF body is
                // skipped. A table name cannot be a parameter, which is why dynamic SQL is used,
                // but the filter values still go in as sp_executesql parameters declared
                // varchar(30).
                string cmdText = @"DECLARE @FormID INT ;
                                DECLARE @TableName SYSNAME ;

                                SELECT  @FormID = ID
                                FROM    dbo.CRM_CustomHtml
                                WHERE   FieldType = @FieldType
                                        AND CoTemplateID = @CoTemplateID ;

                                SET @TableName = 'dbo.CRM_CustomTable' + CONVERT(SYSNAME, @FormID) ;
                                IF EXISTS ( SELECT  1
                                            FROM    dbo.sysobjects
                                            WHERE   id = OBJECT_ID(@TableName)
                                                    AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) 
                                BEGIN
                                    DECLARE @SQL NVARCHAR(4000);
                                    SET @SQL=N'SELECT * FROM '+@TableName+' WHERE CoObject=@datatype AND CoObjectTypeID=@CoObjectTypeID';
                                    EXEC SP_EXECUTESQL @SQL,N'@CoObjectTypeID varchar(30),@datatype varchar(30)',@CoObjectTypeID,@datatype;
        
                                END";

                // The using block disposes the command whether the query succeeds or throws.
                using (DbCommand dbCommand =
                       this.DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(dbCommand,
                        "FieldType", DbType.Int32, fieldtype);

                    DbInstance.AddInParameter(dbCommand,
                        "CoTemplateID", DbType.Int32, templateid);

                    // This is bound to the CoObjectTypeID column, while datatype below is bound to
                    // CoObject; the two appear in the opposite order in the parameter names.
                    DbInstance.AddInParameter(dbCommand,
                        "CoObjectTypeID", DbType.String, coObjectId);

                    // The FormDataType enum value is passed as a string-typed parameter and
                    // compared with the CoObject column.
                    DbInstance.AddInParameter(dbCommand,
                        "@datatype", DbType.String, datatype);

                    // ExecuteDataSet returns every result set the batch produced.
                    var ds = DbInstance.ExecuteDataSet(dbCommand);
                    // When the custom table does not exist, the batch produces no result set, so
                    // Tables.Count is 0 and null is returned. An existing table with no matching
                    // rows returns an empty table, not null.
                    return ds.Tables.Count > 0
                               ? ds.Tables[0]
                               : null;
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown as is, keeping its stack trace, rather than being
                // logged and wrapped by the catches below.
                throw;
            }
            catch (DbException dbEx)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.DATA_ACCESS_ERROR, dbEx)
                              );
                // Database errors are logged with the full exception text under the data-access
                // message. They are then replaced by a ProgramException that carries only the
                // message and CrmResultStatus.Error, so callers see a single exception type.
                throw new ProgramException(dbEx.Message,
                                           null, CrmResultStatus.Error);
            }
            catch (Exception ex)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.UNKNOWN_ERROR, ex)
                              );
                // Any other failure takes the same path but is logged under the unknown-error
                // text.
                throw new ProgramException(ex.Message,
                                           null, CrmResultStatus.Error);
            }
        }

        /// <summary>
        /// 读取客户扩展表值
        /// </summary>
        /// <param name="formid">表单id</param>
        /// <param name="coObjectId">客户或客户或产品或订单TypeID</param>
        /// <param name="datatype">客户或客户或产品或订单</param>
        /// <param name="isCoForm">是否查询表单扩展值</param>
        /// <param name="valueid">表单值ID</param>
        /// <returns></returns>
        public DataTable SelectCustomerValue(int formid, string coObjectId, FormDataType datatype, Boolean isCoForm = false, Int32 valueid = 0)
        {
            try
            {
                // Unlike SelectValue, the form ID is given directly and no lookup is needed. The
                // clause AND ID=@ID is spliced into the dynamic SQL in C# only when isCoForm is
                // true. @ID is still declared and passed every time, so valueid is ignored when
                // isCoForm is false. For example, formid 5 with isCoForm true and valueid 9
                // selects the row of dbo.CRM_CustomTable5 with ID 9 for that object.
                string cmdText = @" DECLARE @TableName SYSNAME ;

                                SET @TableName = 'dbo.CRM_CustomTable' + CONVERT(SYSNAME, @FormID) ;
                                IF EXISTS ( SELECT  1
                                            FROM    dbo.sysobjects
                                            WHERE   id = OBJECT_ID(@TableName)
                                                    AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) 
                                BEGIN
                                    DECLARE @SQL NVARCHAR(4000);
                                    SET @SQL=N'SELECT * FROM '+@TableName+' WHERE CoObject=@datatype AND CoObjectTypeID=@CoObjectTypeID " + (isCoForm ? " AND ID=@ID" : string.Empty) + @"';
                                    EXEC SP_EXECUTESQL @SQL,N'@CoObjectTypeID varchar(30),@datatype varchar(30),@ID INT',@CoObjectTypeID,@datatype,@ID;
                                END";

                using (DbCommand dbCommand =
                       this.DbInstance.GetSqlStringCommand(cmdText))
                {
                    // @FormID is used only to build the table name, both here and in the batch.
                    DbInstance.AddInParameter(dbCommand,
                        "FormID", DbType.Int32, formid);

                    DbInstance.AddInParameter(dbCommand,
                        "CoObjectTypeID", DbType.String, coObjectId);

                    DbInstance.AddInParameter(dbCommand,
                        "@datatype", DbType.String, datatype);

                    // The default is 0 when the caller omits it, so isCoForm true with no valueid
                    // filters on ID 0.
                    DbInstance.AddInParameter(dbCommand,
                      "@ID", DbType.Int32, valueid);

                    var ds = DbInstance.ExecuteDataSet(dbCommand);
                    // As in SelectValue, null means the table is missing and an empty table means
                    // no rows matched.
                    return ds.Tables.Count > 0
                               ? ds.Tables[0]
                               : null;
                }
            }
            catch (CrmCustomException)
            {
                // The error handling is the same as in SelectValue.
                throw;
            }
            catch (DbException dbEx)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.DATA_ACCESS_ERROR, dbEx)
                              );
                throw new ProgramException(dbEx.Message,
                                           null, CrmResultStatus.Error);
            }
            catch (Exception ex)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.UNKNOWN_ERROR, ex)
                              );
                throw new ProgramException(ex.Message,
                                           null, CrmResultStatus.Error);
            }
        }

        /// <summary>
        /// 读取手机端自定义扩展表值
        /// </summary>
        /// <param name="formid">表单id</param>
        /// <param name="coObjectId">客户或客户或产品或订单TypeID</param>
        /// <param name="datatype">客户或客户或产品或订单</param>
        /// <param name="isCoForm">是否查询表单扩展值</param>
        /// <param name="valueid">表单值ID</param>
        /// <returns></returns>
        public DataTable SelectMobileCustomerValue(int formid, string coObjectId, FormDataType datatype, Boolean isCoForm = false, Int32 valueid = 0)
        {
            try
            {
                // Two queries run in one dynamic batch. The first returns the value rows. The
                // second returns one row per column of the same table from syscolumns, left-joined
                // to the CRM_CustomConfigNew rows whose ConfigType equals the form ID, to pick up
                // DisplayName, ShowType as FieldType and Digital as DecimalLength. FieldValue is
                // an empty-string placeholder that is filled in below. The tripled quotes around
                // @TableName become a quoted literal inside the generated SQL, so OBJECT_ID
                // receives the name as text.
                string cmdText = @" DECLARE @TableName SYSNAME ;

                                SET @TableName = 'dbo.CRM_CustomTable' + CONVERT(SYSNAME, @FormID) ;
                                IF EXISTS ( SELECT  1
                                            FROM    dbo.sysobjects
                                            WHERE   id = OBJECT_ID(@TableName)
                                                    AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) 
                                BEGIN
                                    DECLARE @SQL NVARCHAR(4000);
                                    SET @SQL=N'SELECT * FROM '+@TableName+' WHERE CoObject=@datatype AND CoObjectTypeID=@CoObjectTypeID " + (isCoForm ? " AND ID=@ID" : string.Empty) + @";SELECT distinct syscolumns.name as FieldName,N.DisplayName,FieldValue='''',N.ShowType as FieldType,N.Digital as DecimalLength FROM syscolumns  left join (select * from CRM_CustomConfigNew where ConfigType=@FormID) as N on N.Name=syscolumns.name where syscolumns.id = OBJECT_ID('''+@TableName+''')';
                                    EXEC SP_EXECUTESQL @SQL,N'@CoObjectTypeID varchar(30),@datatype varchar(30),@ID INT,@FormID int',@CoObjectTypeID,@datatype,@ID,@FormID;
                                END";

                using (DbCommand dbCommand =
                       this.DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(dbCommand,
                        "FormID", DbType.Int32, formid);

                    DbInstance.AddInParameter(dbCommand,
                        "CoObjectTypeID", DbType.String, coObjectId);

                    DbInstance.AddInParameter(dbCommand,
                        "@datatype", DbType.String, datatype);

                    // @ID is passed even when isCoForm is false because the sp_executesql
                    // parameter list always declares it.
                    DbInstance.AddInParameter(dbCommand,
                      "@ID", DbType.Int32, valueid);

                    var ds = DbInstance.ExecuteDataSet(dbCommand);
                    // Two tables come back only when the custom table exists; otherwise the method
                    // returns null.
                    if (ds.Tables.Count < 2)
                    {
                        return null;
                    }
                    var resultDt = ds.Tables[0];
                    var propertyDt = ds.Tables[1];
                    // With no value rows, every FieldValue keeps its empty placeholder and the
                    // column list is still returned.
                    if (resultDt != null && resultDt.Rows.Count > 0)
                    {
                        // Only the first value row is read, so when isCoForm is false and the
                        // object has several rows, the rest are ignored.
                        var row = resultDt.Rows[0];
                        foreach (DataRow propertyRow in propertyDt.Rows)
                        {
                            // The property rows list the columns of the same table, so each
                            // FieldName names a column of resultDt. A NULL value is copied across
                            // as DBNull.
                            propertyRow["FieldValue"] = row[propertyRow["FieldName"].ToString()];
                        }
                    }
                    // The method returns the per-field table (name, display name, value, type and
                    // decimals) rather than the raw row, and null only when that table has no
                    // rows.
                    return propertyDt.Rows.Count > 0 ? propertyDt : null;
                }
            }
            catch (CrmCustomException)
            {
                // The error handling is the same as in SelectValue.
                throw;
            }
            catch (DbException dbEx)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.DATA_ACCESS_ERROR, dbEx)
                              );
                throw new ProgramException(dbEx.Message,
                                           null, CrmResultStatus.Error);
            }
            catch (Exception ex)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.UNKNOWN_ERROR, ex)
                              );
                throw new ProgramException(ex.Message,
                                           null, CrmResultStatus.Error);
            }
        }

        /// <summary>
        /// 读取客户扩展表值
        /// </summary>
        /// <param name="formid">表单id</param>
        /// <param name="masterid">表单值ID</param>
        /// <param name="coObjectId">客户或客户或产品或订单TypeID</param>
        /// <param name="datatype">客户或客户或产品或订单</param>
        /// <returns></returns>
        public DataTable SelectDetailValue(int formid, int masterid, string coObjectId, FormDataType datatype)
        {
            try
            {
                // Detail rows are read from dbo.CRM_CustomTableDetail plus the form ID and
                // narrowed by masterID as well as the object type and ID. For example, formid 5
                // and masterid 40 read the rows of dbo.CRM_CustomTableDetail5 whose masterID is
                // 40. Unlike the master readers, this method has no optional ID filter.
                string cmdText = @" DECLARE @TableName SYSNAME ;

                                SET @TableName = 'dbo.CRM_CustomTableDetail' + CONVERT(SYSNAME, @FormID) ;
                                IF EXISTS ( SELECT  1
                                            FROM    dbo.sysobjects
                                            WHERE   id = OBJECT_ID(@TableName)
                                                    AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) 
                                BEGIN
                                    DECLARE @SQL NVARCHAR(4000);
                                    SET @SQL=N'SELECT * FROM '+@TableName+' WHERE CoObject=@datatype AND CoObjectTypeID=@CoObjectTypeID AND masterID=@masterID';
                                    EXEC SP_EXECUTESQL @SQL,N'@CoObjectTypeID varchar(30),@datatype varchar(30),@masterID INT',@CoObjectTypeID,@datatype,@masterID;
                                END";

                using (DbCommand dbCommand =
                       this.DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(dbCommand,
                        "FormID", DbType.Int32, formid);

                    // The same value filters the masterID column of the detail table.
                    DbInstance.AddInParameter(dbCommand,
                        "masterID", DbType.Int32, masterid);

                    DbInstance.AddInParameter(dbCommand,
                        "CoObjectTypeID", DbType.String, coObjectId);

                    DbInstance.AddInParameter(dbCommand,
                        "@datatype", DbType.String, datatype);

                    var ds = DbInstance.ExecuteDataSet(dbCommand);
                    // This returns null when the detail table does not exist and an empty table
                    // when no rows match.
                    return ds.Tables.Count > 0
                               ? ds.Tables[0]
                               : null;
                }
            }
            catch (CrmCustomException)
            {
                // The error handling is the same as in SelectValue.
                throw;
            }
            catch (DbException dbEx)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.DATA_ACCESS_ERROR, dbEx)
                              );
                throw new ProgramException(dbEx.Message,
                                           null, CrmResultStatus.Error);
            }
            catch (Exception ex)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.UNKNOWN_ERROR, ex)
                              );
                throw new ProgramException(ex.Message,
                                           null, CrmResultStatus.Error);
            }
        }

        /// <summary>
        /// 读取手机端自定义扩展表值
        /// </summary>
        /// <param name="formid">表单id</param>
        /// <param name="masterid">表单值ID</param>
        /// <param name="coObjectId">客户或客户或产品或订单TypeID</param>
        /// <param name="datatype">客户或客户或产品或订单</param>
        /// <param name="fieldProperty">字段属性(字段类型，小数位数)</param>
        /// <returns></returns>
        public DataTable SelectMobileDetailValue(int formid, int masterid, string coObjectId, FormDataType datatype, out System.Collections.Generic.Dictionary<string, string[]> fieldProperty)
        {
            // The dictionary is created before the try so that both return paths can assign it to
            // the out parameter. When an exception is thrown, the out parameter is never assigned,
            // which C# allows because the method throws.
            var fieldPropertyDic = new System.Collections.Generic.Dictionary<string, string[]>();
            try
            {
                // This is the same two-query batch as SelectMobileCustomerValue, run against the
                // detail table with the masterID filter. Here every detail row is returned, and
                // the columns are renamed instead of being pivoted into rows.
                string cmdText = @" DECLARE @TableName SYSNAME ;

                                SET @TableName = 'dbo.CRM_CustomTableDetail' + CONVERT(SYSNAME, @FormID) ;
                                IF EXISTS ( SELECT  1
                                            FROM    dbo.sysobjects
                                            WHERE   id = OBJECT_ID(@TableName)
                                                    AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) 
                                BEGIN
                                    DECLARE @SQL NVARCHAR(4000);
                                    SET @SQL=N'SELECT * FROM '+@TableName+' WHERE CoObject=@datatype AND CoObjectTypeID=@CoObjectTypeID AND masterID=@masterID;SELECT distinct syscolumns.name as FieldName,N.DisplayName,FieldValue='''',N.ShowType as FieldType,N.Digital as DecimalLength FROM syscolumns  left join (select * from CRM_CustomConfigNew where ConfigType=@FormID) as N on N.Name=syscolumns.name where syscolumns.id = OBJECT_ID('''+@TableName+''')';
                                    EXEC SP_EXECUTESQL @SQL,N'@CoObjectTypeID varchar(30),@datatype varchar(30),@masterID INT,@FormID int',@CoObjectTypeID,@datatype,@masterID,@FormID;
                                END";

                using (DbCommand dbCommand =
                       this.DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(dbCommand,
                        "FormID", DbType.Int32, formid);

                    DbInstance.AddInParameter(dbCommand,
                        "masterID", DbType.Int32, masterid);

                    DbInstance.AddInParameter(dbCommand,
                        "CoObjectTypeID", DbType.String, coObjectId);

                    DbInstance.AddInParameter(dbCommand,
                        "@datatype", DbType.String, datatype);

                    var ds = DbInstance.ExecuteDataSet(dbCommand);
                    // With fewer than two tables the detail table is missing, so the caller gets
                    // null and an empty dictionary.
                    if (ds.Tables.Count > 1)
                    {
                        var resultDt = ds.Tables[0];
                        var propertyDt = ds.Tables[1];

                        if (propertyDt != null)
                        {
                            foreach (DataRow propertyRow in propertyDt.Rows)
                            {
                                // Property rows whose FieldName is not a column of the value table
                                // are skipped and leave no dictionary entry.
                                if (resultDt.Columns.Contains(propertyRow["FieldName"].ToString()))
                                {
                                    // The key is the display name, or FieldName plus _NoDisplay
                                    // when the display name is blank. A NULL DisplayName from the
                                    // left join becomes an empty string through DBNull.ToString
                                    // and takes the fallback. The value is a two-element array
                                    // holding FieldType and DecimalLength as strings, with NULLs
                                    // again becoming empty strings. If two fields share a display
                                    // name, Add throws ArgumentException, which reaches the last
                                    // catch.
                                    fieldPropertyDic.Add(!string.IsNullOrWhiteSpace(propertyRow["DisplayName"].ToString()) ? propertyRow["DisplayName"].ToString() : propertyRow["FieldName"] + "_NoDisplay", new string[] { propertyRow["FieldType"].ToString(), propertyRow["DecimalLength"].ToString() });
                                    // The column is renamed to the same key, so the dictionary
                                    // keys match the column names of the returned table. For
                                    // example, a column F3 configured as Amount becomes Amount,
                                    // and a column F4 with no display name becomes F4_NoDisplay. A
                                    // rename that clashes with an existing column name throws, and
                                    // that error also ends in the last catch.
                                    resultDt.Columns[propertyRow["FieldName"].ToString()].ColumnName = !string.IsNullOrWhiteSpace(propertyRow["DisplayName"].ToString()) ? propertyRow["DisplayName"].ToString() : propertyRow["FieldName"] + "_NoDisplay";
                                }
                            }
                        }
                        fieldProperty = fieldPropertyDic;
                        // Rows from the value query are returned in full, including system columns
                        // such as CoObject and masterID, whose names are left alone unless they
                        // have a display name.
                        return resultDt;
                    }
                    fieldProperty = fieldPropertyDic;
                    // This path is reached only when the table is missing, with the out dictionary
                    // still empty.
                    return null;
                }
            }
            catch (CrmCustomException)
            {
                // The error handling is the same as in SelectValue.
                throw;
            }
            catch (DbException dbEx)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.DATA_ACCESS_ERROR, dbEx)
                              );
                throw new ProgramException(dbEx.Message,
                                           null, CrmResultStatus.Error);
            }
            catch (Exception ex)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.UNKNOWN_ERROR, ex)
                              );
                throw new ProgramException(ex.Message,
                                           null, CrmResultStatus.Error);
            }
        }

        /// <summary>
        /// 新增或修改表单值
        /// </summary>
        /// <param name="formid">表单ID</param>
        /// <param name="coObjectId">业务对象ID</param>
        /// <param name="datatype">业务对象类型</param>
        /// <param name="valuexml">表单值xml</param>
        /// <param name="checkRepeat">是否检查重复用户是否进行检查(默认检查)</param>
        /// <param name="valueId">修改时：表单值ID</param>
        /// <returns></returns>
        public int UpdateValue(int formid, string coObjectId, FormDataType datatype, string valueXML, Boolean checkRepeat = true, int? valueId = null)
        {
            try
            {
                // The master save is delegated to the stored procedure spCRM_SetFormMasterValue,
                // and all field values travel as one XML string in valueXML.
                using (DbCommand dbCommand =
                       this.DbInstance.GetStoredProcCommand(
                           "spCRM_SetFormMasterValue"))
                {
                    DbInstance.AddInParameter(dbCommand,
                                              "@FormID", DbType.Int32, formid);

                    DbInstance.AddInParameter(dbCommand,
                                              "@CoObjectTypeID", DbType.String, coObjectId);

                    // valueId is nullable and null when the caller omits it.
                    DbInstance.AddInParameter(dbCommand,
                                              "@ValueID", DbType.Int32, valueId);

                    // checkRepeat defaults to true when the caller omits it.
                    DbInstance.AddInParameter(dbCommand,
                                              "@CheckRepeat", DbType.Boolean, checkRepeat);

                    DbInstance.AddInParameter(dbCommand,
                                              "@datatype", DbType.String, datatype);

                    DbInstance.AddInParameter(dbCommand,
                                             "@valueXML", DbType.String, valueXML);

                    // The creator comes from the current user held by the base class, not from the
                    // caller.
                    DbInstance.AddInParameter(dbCommand,
                                        "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);

                    // The output parameter has a size of 4, matching an INT, and is read back
                    // after execution.
                    DbInstance.AddOutParameter(dbCommand, "@masterid", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // If the procedure leaves @masterid NULL, Convert.ToInt32 on DBNull throws
                    // InvalidCastException, and the general catch logs and wraps it.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@masterid"));
                }
            }
            catch (CrmCustomException)
            {
                // The error handling is the same as in SelectValue.
                throw;
            }
            catch (DbException dbEx)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.DATA_ACCESS_ERROR, dbEx)
                              );
                throw new ProgramException(dbEx.Message,
                                           null, CrmResultStatus.Error);
            }
            catch (Exception ex)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.UNKNOWN_ERROR, ex)
                              );
                throw new ProgramException(ex.Message,
                                           null, CrmResultStatus.Error);
            }
        }

        /// <summary>
        /// 批量新增自定义表单明细值
        /// </summary>
        /// <param name="formid">表单ID</param>
        /// <param name="masterId">表单值ID</param>
        /// <param name="coObjectId">业务对象ID</param>
        /// <param name="datatype">业务对象类型</param>
        /// <param name="valueXML">表单值xml</param>
        public void UpdateDetailValues(int formid, int masterId, string coObjectId, FormDataType datatype, string valueXML)
        {
            try
            {
                // Detail rows are saved in one call to spCRM_UpdateFormDetailValue. The rows are
                // passed together as valueXML and tied to the master record by masterId, and the
                // method returns nothing.
                using (DbCommand dbCommand =
                       this.DbInstance.GetStoredProcCommand(
                           "spCRM_UpdateFormDetailValue"))
                {
                    DbInstance.AddInParameter(dbCommand,
                                              "formid", DbType.Int32, formid);

                    DbInstance.AddInParameter(dbCommand,
                                              "masterId", DbType.Int32, masterId);

                    DbInstance.AddInParameter(dbCommand,
                                              "CoObjectTypeID", DbType.String, coObjectId);

                    DbInstance.AddInParameter(dbCommand,
                                              "datatype", DbType.String, datatype);

                    // As in UpdateValue, the creator is taken from the current user.
                    DbInstance.AddInParameter(dbCommand,
                                              "CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);

                    DbInstance.AddInParameter(dbCommand,
                                             "valueXML", DbType.String, valueXML);

                    // The affected row count is discarded, so the caller learns of failure only
                    // through an exception.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // The error handling is the same as in SelectValue.
                throw;
            }
            catch (DbException dbEx)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.DATA_ACCESS_ERROR, dbEx)
                              );
                throw new ProgramException(dbEx.Message,
                                           null, CrmResultStatus.Error);
            }
            catch (Exception ex)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.UNKNOWN_ERROR, ex)
                              );
                throw new ProgramException(ex.Message,
                                           null, CrmResultStatus.Error);
            }
        }

        /// <summary>
        /// 删除表单值
        /// </summary>
        /// <param name="fieldtype">表单类型</param>
        /// <param name="templateid">自定义实体模板或客户列表显示模板类型ID</param>
        /// <param name="coObjectId">客户或客户或产品或订单TypeID</param>
        /// <param name="datatype">客户或客户或产品或订单</param>
        public void DeleteValue(FormFieldType fieldtype, int templateid, string coObjectId, FormDataType datatype)
        {
            try
            {
                // The form ID is resolved exactly as in SelectValue. Every row of that form's
                // table for the object is then deleted, whatever its ID. If no form matches or the
                // table is missing, the batch does nothing and no error is raised.
                string cmdText = @"DECLARE @FormID INT ;
                                DECLARE @TableName SYSNAME ;

                                SELECT  @FormID = ID
                                FROM    dbo.CRM_CustomHtml
                                WHERE   FieldType = @FieldType
                                        AND CoTemplateID = @CoTemplateID ;

                                SET @TableName = 'dbo.CRM_CustomTable' + CONVERT(SYSNAME, @FormID) ;
                                IF EXISTS ( SELECT  1
                                            FROM    dbo.sysobjects
                                            WHERE   id = OBJECT_ID(@TableName)
                                                    AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) 
                                    BEGIN
                                        DECLARE @SQL NVARCHAR(4000);
                                        SET @SQL=N'DELETE '+@TableName+N' WHERE CoObjectTypeID=@CoObjectTypeID AND CoObject=@datatype';
                                        EXEC SP_EXECUTESQL @SQL,N'@CoObjectTypeID varchar(30),@datatype varchar(30)',@CoObjectTypeID,@datatype;
        
                                    END";


                using (DbCommand dbCommand =
                       this.DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(dbCommand,
                        "FieldType", DbType.Int32, fieldtype);

                    DbInstance.AddInParameter(dbCommand,
                        "CoTemplateID", DbType.Int32, templateid);

                    DbInstance.AddInParameter(dbCommand,
                        "CoObjectTypeID", DbType.String, coObjectId);

                    // Unlike the readers, this name has no @ prefix; the batch still refers to it
                    // as @datatype.
                    DbInstance.AddInParameter(dbCommand,
                        "datatype", DbType.String, datatype);

                    // The affected row count is discarded, so deleting from an empty or missing
                    // table is indistinguishable from success.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // The error handling is the same as in SelectValue.
                throw;
            }
            catch (DbException dbEx)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.DATA_ACCESS_ERROR, dbEx)
                              );
                throw new ProgramException(dbEx.Message,
                                           null, CrmResultStatus.Error);
            }
            catch (Exception ex)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.UNKNOWN_ERROR, ex)
                              );
                throw new ProgramException(ex.Message,
                                           null, CrmResultStatus.Error);
            }
        }

        /// <summary>
        /// 删除表单值
        /// </summary>
        /// <param name="formid">表单id</param>
        /// <param name="coObjectId">客户或客户或产品或订单TypeID</param>
        /// <param name="datatype">客户或客户或产品或订单</param>
        public void DeleteValue(int formid, string coObjectId, FormDataType datatype)
        {
            try
            {
                // This performs the same delete as the other overload, but with the form ID
                // supplied directly and no dbo.CRM_CustomHtml lookup.
                string cmdText = @"DECLARE @TableName SYSNAME ;

                                SET @TableName = 'dbo.CRM_CustomTable' + CONVERT(SYSNAME, @FormID) ;
                                IF EXISTS ( SELECT  1
                                            FROM    dbo.sysobjects
                                            WHERE   id = OBJECT_ID(@TableName)
                                                    AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) 
                                    BEGIN
                                        DECLARE @SQL NVARCHAR(4000);
                                        SET @SQL=N'DELETE '+@TableName+N' WHERE CoObjectTypeID=@CoObjectTypeID AND CoObject=@datatype';
                                        EXEC SP_EXECUTESQL @SQL,N'@CoObjectTypeID varchar(30),@datatype varchar(30)',@CoObjectTypeID,@datatype;
        
                                    END";
                using (DbCommand dbCommand =
                       this.DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(dbCommand,
                        "FormID", DbType.Int32, formid);

                    DbInstance.AddInParameter(dbCommand,
                        "CoObjectTypeID", DbType.String, coObjectId);

                    DbInstance.AddInParameter(dbCommand,
                        "datatype", DbType.String, datatype);

                    // As in the other overload, nothing reports how many rows were removed.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // The error handling is the same as in SelectValue.
                throw;
            }
            catch (DbException dbEx)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.DATA_ACCESS_ERROR, dbEx)
                              );
                throw new ProgramException(dbEx.Message,
                                           null, CrmResultStatus.Error);
            }
            catch (Exception ex)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.UNKNOWN_ERROR, ex)
                              );
                throw new ProgramException(ex.Message,
                                           null, CrmResultStatus.Error);
            }
        }

        /// <summary>
        /// 表单字段数据统一存储到一个统一的动态数据表中
        /// </summary>
        /// <param name="coInfo">表单数据</param>
        public void InsertCoFrom(CoFormInfo coInfo)
        {
            // This is an upsert into crm_formInfo keyed by coInfo.ID. A new row records the
            // object, the form table name, the value row ID, the form ID, the title, the server
            // time and the creator; an existing row only has its formTitle refreshed. The table
            // name is concatenated in C# from coInfo.FormID, so FormID 7 stores 'CRM_CustomTable7'
            // without the dbo. prefix used elsewhere. The string is built before the try, so a
            // null coInfo throws NullReferenceException without being logged or wrapped.
            string cmdText = @"
                    IF NOT EXISTS(SELECT 1 FROM crm_formInfo WHERE ID=@ID)
                    BEGIN
                        insert into crm_formInfo (coObject,coObjTypeId,coObjTable,otblId,infoId,formTitle,createDate,creatorTypeId) 
                        values(@coObject,@coObjTypeId,'CRM_CustomTable" + coInfo.FormID + @"',@otblId,@infoId,@formTitle,GetDate(),@creatorTypeId)
                    END
                    ELSE
                        UPDATE crm_formInfo
                        SET formTitle=@formTitle
                        WHERE ID=@ID;
                    ";
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(cmdText))
                {
                    // An ID with no matching row takes the insert branch, and the ID itself is not
                    // written to the new row.
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, coInfo.ID);
                    // The CoObject enum is mapped to its database string before it is stored.
                    DbInstance.AddInParameter(dbCommand, "@coObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coInfo.CoObject));
                    DbInstance.AddInParameter(dbCommand, "@coObjTypeId", DbType.String, coInfo.CoObjTypeId);
                    // otblId receives the value row ID and infoId receives the form ID, the same
                    // number that was used to build the table name.
                    DbInstance.AddInParameter(dbCommand, "@otblId", DbType.Int32, coInfo.FormValueID);
                    DbInstance.AddInParameter(dbCommand, "@infoId", DbType.Int32, coInfo.FormID);
                    DbInstance.AddInParameter(dbCommand, "@formTitle", DbType.String, coInfo.Description);
                    DbInstance.AddInParameter(dbCommand, "@creatorTypeId", DbType.String, CurrentUserInfo.TypeID);

                    // Both the insert and the update run in one batch, so a single ExecuteNonQuery
                    // covers either branch.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // Only failures inside the try reach these handlers, which are the same as in
                // SelectValue.
                throw;
            }
            catch (DbException dbEx)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.DATA_ACCESS_ERROR, dbEx)
                              );
                throw new ProgramException(dbEx.Message,
                                           null, CrmResultStatus.Error);
            }
            catch (Exception ex)
            {
                //记录错误日志
                Logger.Write(String.Format("{0}\r\n{1}",
                                           UILang.Base.UNKNOWN_ERROR, ex)
                              );
                throw new ProgramException(ex.Message,
                                           null, CrmResultStatus.Error);
            }
        }
        #endregion //表单值管理
    }
}
