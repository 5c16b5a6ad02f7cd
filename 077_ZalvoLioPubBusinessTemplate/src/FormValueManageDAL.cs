/*
 * Reads, writes and deletes the values of dynamically generated CRM forms. Each form keeps its
 * master values in a physical table named dbo.CRM_CustomTable plus the form ID, and its detail
 * tabs in dbo.CRM_CustomTableDetail plus the form ID, with a "_" and the tab prefix appended for
 * every prefix except "1". Reads check sysobjects for the table before running dynamic SQL through
 * sp_executesql, so a missing table yields no result set instead of an error. Some writes go to
 * stored procedures. The detail writers run every statement on one connection inside one
 * transaction, and the log variants first call GetFormCreatorAndTime to learn the previous editor
 * and time. Almost every public method wraps its work the same way: CrmCustomException passes
 * through unchanged, and any other exception is logged and replaced by a ProgramException with
 * code -1.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using System.Linq;
using System.Xml;
using System.Collections.Generic;

namespace ZalvoLio.PubBusiness.Template
{
    /// <summary>
    /// 2010/2/24
    /// CRM模板-表单管理DAL类
    /// </summary>
    public class FormValueManageDAL : CrmDalBase
    {
        #region 动态生成表单

        #region 获取某交互对象的表单值

        /// <summary>
        /// 获取某交互对象的表单值
        /// </summary>
        /// <param name="fieldtype">表单位置</param>
        /// <param name="templateid">表单模板ID</param>
        /// <param name="coObjectId">交互对象ID</param>
        /// <param name="datatype">选择的表单数据类型</param>
        /// <returns></returns>
        public DataTable SelectValue( FormFieldType fieldtype, int templateid, string coObjectId, FormDataType datatype )
        {
            // The three catch clauses below are ordered on purpose: CrmCustomException must come
            // first, or the final Exception clause would wrap it like any other error.
            try
            {
                // The batch turns a form position and template into a table name. For example, a
                // CRM_CustomHtml row with ID 12 gives dbo.CRM_CustomTable12. If no row matches,
                // @FormID stays NULL, the concatenated name becomes NULL, the EXISTS test fails,
                // and the batch returns no result set at all.
                string selectSql = @"DECLARE @FormID INT ;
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

                using ( DbCommand cmd = DbInstance.GetSqlStringCommand( selectSql ) )
                {
                    // All four values travel as real parameters. The table name is the only part
                    // spliced into the inner SQL text, and it is built on the server from the
                    // looked-up form ID.
                    DbInstance.AddInParameter( cmd, "FieldType", DbType.Int32, fieldtype );
                    DbInstance.AddInParameter( cmd, "CoTemplateID", DbType.Int32, templateid );
                    DbInstance.AddInParameter( cmd, "CoObjectTypeID", DbType.String, coObjectId );
                    DbInstance.AddInParameter( cmd, "datatype", DbType.String, datatype );

                    // A batch that skipped its SELECT produces a DataSet with zero tables. The
                    // method then returns null, so callers must handle both null and an empty
                    // table.
                    DataSet ds = DbInstance.ExecuteDataSet( cmd );
                    return ds.Tables.Count > 0 ? ds.Tables[ 0 ] : null;
                }
            }
            catch ( CrmCustomException )
            {
                // Rethrows with the original stack, so domain errors reach the caller untouched.
                throw;
            }
            catch ( DbException ex )
            {
                // Database errors are logged with the localized data-access text and the full
                // exception, then replaced by a ProgramException that carries only the message;
                // the stack trace survives only in the log.
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
            catch ( Exception ex )
            {
                // Every other failure is logged under the unknown-error text and wrapped in the
                // same way.
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
        }

        /// <summary>
        /// 获取某交互对象的表单值
        /// </summary>
        /// <param name="fieldtype">表单位置</param>
        /// <param name="templateid">表单模板ID</param>
        /// <param name="coObjectIdArrStr">交互对象ID</param>
        /// <param name="datatype">选择的表单数据类型</param>
        /// <returns></returns>
        public DataTable SelectValueByTypeIdArrStr( FormFieldType fieldtype, int templateid, string coObjectIdArrStr, FormDataType datatype )
        {
            try
            {
                // Same form lookup as SelectValue, but the inner SQL splits @CoObjectTypeID on
                // commas with dbo.f_split into a table variable and inner joins on it. One call
                // can therefore return rows for a list such as "A1,B2". Because of SELECT * over
                // the join, the result also carries the table variable's typeid column.
                string selectSql = @"DECLARE @FormID INT ;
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
                                    
                                    SET @SQL=N'
                                                DECLARE @tdyfiledtable TABLE(typeid varchar(30));
		                                        INSERT INTO @tdyfiledtable SELECT a from dbo.f_split(@CoObjectTypeID,'','');
                                                SELECT * FROM '+@TableName+' as a INNER JOIN @tdyfiledtable as b ON a.CoObjectTypeID = b.typeid  WHERE a.CoObject=@datatype
                                              ';
                                    EXEC SP_EXECUTESQL @SQL,N'@CoObjectTypeID varchar(max),@datatype varchar(30)',@CoObjectTypeID,@datatype;
                                END";

                using ( DbCommand cmd = DbInstance.GetSqlStringCommand( selectSql ) )
                {
                    DbInstance.AddInParameter( cmd, "FieldType", DbType.Int32, fieldtype );
                    DbInstance.AddInParameter( cmd, "CoTemplateID", DbType.Int32, templateid );
                    // The whole comma-separated list is passed as one string; the inner
                    // declaration widens it to varchar(max), so the list length is not capped at
                    // 30 characters.
                    DbInstance.AddInParameter( cmd, "CoObjectTypeID", DbType.String, coObjectIdArrStr );
                    DbInstance.AddInParameter( cmd, "datatype", DbType.String, datatype );

                    DataSet ds = DbInstance.ExecuteDataSet( cmd );
                    // Returns null under the same rule as SelectValue: a form or table that cannot
                    // be found gives no result set.
                    return ds.Tables.Count > 0 ? ds.Tables[ 0 ] : null;
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
        }

        #endregion

        #region 获取客户表单数据

        /// <summary>
        /// 获取客户表单数据
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <param name="isCoForm"></param>
        /// <param name="valueid"></param>
        public DataTable SelectCustomerValue( int formid, string coObjectId, FormDataType datatype, bool isCoForm = false, int valueid = 0 )
        {
            try
            {
                // Unlike SelectValue, this method takes the form ID directly and leaves the table
                // lookup and row selection to the spCRM_GetFormMasterValue procedure.
                using ( DbCommand cmd = DbInstance.GetStoredProcCommand( "spCRM_GetFormMasterValue" ) )
                {
                    DbInstance.AddInParameter( cmd, "FormID", DbType.Int32, formid );
                    DbInstance.AddInParameter( cmd, "FormDataType", DbType.String, datatype );
                    DbInstance.AddInParameter( cmd, "CoObjectTypeID", DbType.String, coObjectId );
                    // isCoForm and valueid default to false and 0, and both are forwarded to the
                    // procedure as they are.
                    DbInstance.AddInParameter( cmd, "isCoForm", DbType.Boolean, isCoForm );
                    DbInstance.AddInParameter( cmd, "ValueID", DbType.Int32, valueid );

                    DataSet ds = DbInstance.ExecuteDataSet( cmd );
                    // Returns the procedure's first result set, or null if it returned none.
                    return ds.Tables.Count > 0 ? ds.Tables[ 0 ] : null;
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
        }

        /// <summary>
        /// 获取手机客户表单数据
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <param name="isCoForm"></param>
        /// <param name="valueid"></param>
        public DataTable SelectMobileCustomerValue( int formid, string coObjectId, FormDataType datatype, bool isCoForm = false, int valueid = 0 )
        {
            try
            {
                // The C# concatenation adds "AND ID=@ID" only when isCoForm is true, so @ID is
                // always declared but filters only in that case. The inner SQL returns two result
                // sets. The first holds the matching value rows. The second lists every column of
                // the table from syscolumns, left-joined to CRM_CustomFieldConfig rows whose
                // ConfigType is this form. It gives DisplayName, ShowType as FieldType and Digital
                // as DecimalLength, and an empty FieldValue, because the doubled quotes inside the
                // N'' literal produce ''.
                string selectSql = " DECLARE @TableName SYSNAME ;\r\n\r\n                                SET @TableName = 'dbo.CRM_CustomTable' + CONVERT(SYSNAME, @FormID) ;\r\n                                IF EXISTS ( SELECT  1\r\n                                            FROM    dbo.sysobjects\r\n                                            WHERE   id = OBJECT_ID(@TableName)\r\n                                                    AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) \r\n                                BEGIN\r\n                                    DECLARE @SQL NVARCHAR(4000);\r\n                                    SET @SQL=N'SELECT * FROM '+@TableName+' WHERE CoObject=@datatype AND CoObjectTypeID=@CoObjectTypeID " + (isCoForm ? @" AND ID=@ID" : string.Empty) + @";SELECT distinct syscolumns.name as FieldName,N.DisplayName,FieldValue='''',N.ShowType as FieldType,N.Digital as DecimalLength FROM syscolumns  left join (select * from CRM_CustomFieldConfig where ConfigType=@FormID) as N on N.Name=syscolumns.name where syscolumns.id = OBJECT_ID('''+@TableName+''')';\r\n                                    EXEC SP_EXECUTESQL @SQL,N'@CoObjectTypeID varchar(30),@datatype varchar(30),@ID INT,@FormID int',@CoObjectTypeID,@datatype,@ID,@FormID;\r\n                                END";
                using ( DbCommand cmd = DbInstance.GetSqlStringCommand( selectSql ) )
                {
                    DbInstance.AddInParameter( cmd, "FormID", DbType.Int32, formid );
                    DbInstance.AddInParameter( cmd, "CoObjectTypeID", DbType.String, coObjectId );
                    DbInstance.AddInParameter( cmd, "@datatype", DbType.String, datatype );
                    // valueid is always bound, even when isCoForm is false and the SQL does not
                    // use it.
                    DbInstance.AddInParameter( cmd, "@ID", DbType.Int32, valueid );

                    // When the table does not exist the batch returns no result sets, so indexing
                    // Tables[0] throws. The error then reaches the caller as a ProgramException
                    // through the generic catch.
                    DataSet dsResult = DbInstance.ExecuteDataSet( cmd );
                    var dtValue = dsResult.Tables[ 0 ];
                    var dtField = dsResult.Tables[ 1 ];
                    // Only the first value row is used. Each column row gets that row's value for
                    // its own column; every FieldName comes from syscolumns of the same table, so
                    // the lookup always finds a column. For example, a first row with Name='abc'
                    // sets FieldValue to 'abc' on the row whose FieldName is Name.
                    if ( dtValue != null && dtValue.Rows.Count > 0 )
                    {
                        var dataRow = dtValue.Rows[ 0 ];
                        foreach ( DataRow dr in dtField.Rows )
                        {
                            dr[ "FieldValue" ] = dataRow[ dr[ "FieldName" ].ToString() ];
                        }
                    }
                    // When no value row matched, the column list is still returned, with every
                    // FieldValue left empty. Null is returned only if the column list itself is
                    // empty.
                    return dtField.Rows.Count > 0 ? dtField : null;
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
        }

        #endregion

        #region 获取表单附属明细数据

        /// <summary>
        /// 获取从表物理表名的集合
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="masterid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <returns></returns>
        public DataSet SelectDetailValue( int formid, int masterid, string coObjectId, FormDataType datatype )
        {
            try
            {

                // The first query collects the distinct TablePrefix values of this form's detail
                // fields (isDetail = 1) in ascending order. Each prefix names one detail table, so
                // this decides how many SELECT blocks the second query contains.
                List<string> lstPres = new List<string>();
                string fpsql = "\r\n                                    SELECT  TablePrefix\r\n                                    FROM    dbo.CRM_CustomFieldConfig\r\n                                    WHERE   ConfigType = @formid\r\n                                            AND isDetail = 1\r\n                                    GROUP BY TablePrefix\r\n                                    ORDER BY TablePrefix asc ";
                using ( DbCommand sp = DbInstance.GetSqlStringCommand( fpsql ) )
                {
                    // formid is bound as a string here and compared with ConfigType on the server.
                    DbInstance.AddInParameter( sp, "formid", DbType.String, formid );
                    IDataReader rd = DbInstance.ExecuteReader( sp );
                    while ( rd.Read() )
                    {
                        lstPres.Add( rd[ "TablePrefix" ].ToString() );
                    }
                    // The reader is closed before the second command runs.
                    rd.Close();
                }
                // A form with no detail fields returns null rather than an empty DataSet.
                if ( lstPres.Count > 0 )
                {
                    // Builds one batch with an IF EXISTS ... SELECT block per prefix, joined by
                    // line breaks. For form 7 with prefixes "1" and "2", the blocks read
                    // dbo.CRM_CustomTableDetail7 and dbo.CRM_CustomTableDetail7_2, ordered by id
                    // and filtered by object, data type and master row.
                    string sql = string.Join( "\r\n", lstPres.Select( ( prefix ) =>
                    {
                        // The prefix is inlined unquoted as a constant Prefix column, so each
                        // returned table says which tab it came from. A prefix whose table is
                        // missing contributes no table at all, so a table's position in the
                        // DataSet can differ from the prefix's position in the list. Read the
                        // Prefix column instead of relying on the index.
                        return $@" 
                                IF EXISTS ( SELECT  1
                                            FROM    dbo.sysobjects
                                            WHERE   id = OBJECT_ID('dbo.CRM_CustomTableDetail{formid}{( prefix == "1" ? "" : ( "_" + prefix ) )}')
                                                    AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) 
                                BEGIN
                                    SELECT *,{prefix} as Prefix FROM dbo.CRM_CustomTableDetail{formid}{( prefix == "1" ? "" : ( "_" + prefix ) )} WHERE CoObject=@datatype AND CoObjectTypeID=@CoObjectTypeID AND masterID=@masterID order by id;
                                END";
                    } ) );
                    // All blocks share the same three parameters, so one command serves every
                    // prefix.
                    using ( DbCommand cmd = DbInstance.GetSqlStringCommand( sql ) )
                    {
                        DbInstance.AddInParameter( cmd, "masterID", DbType.Int32, masterid );
                        DbInstance.AddInParameter( cmd, "CoObjectTypeID", DbType.String, coObjectId );
                        DbInstance.AddInParameter( cmd, "@datatype", DbType.String, datatype );

                        return DbInstance.ExecuteDataSet( cmd );
                    }
                }
                return null;
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
        }

        /// <summary>
        /// 获取手机端附属明细表数据
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="masterid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <returns></returns>
        public DataTable SelectMobileDetailValue( int formid, int masterid, string coObjectId, FormDataType datatype, out Dictionary<string, string[]> fieldProperty )
        {
            // The dictionary is created before the try so that both normal return paths can hand
            // it out, empty if nothing matched.
            Dictionary<string, string[]> dicFields = new Dictionary<string, string[]>();
            try
            {
                // Reads only the unprefixed detail table, dbo.CRM_CustomTableDetail plus the form
                // ID. It returns the value rows for one master row, followed by the same
                // column-and-configuration list that SelectMobileCustomerValue uses.
                string selectSql = " DECLARE @TableName SYSNAME ;\r\n\r\n                                SET @TableName = 'dbo.CRM_CustomTableDetail' + CONVERT(SYSNAME, @FormID) ;\r\n                                IF EXISTS ( SELECT  1\r\n                                            FROM    dbo.sysobjects\r\n                                            WHERE   id = OBJECT_ID(@TableName)\r\n                                                    AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) \r\n                                BEGIN\r\n                                    DECLARE @SQL NVARCHAR(4000);\r\n                                    SET @SQL=N'SELECT * FROM '+@TableName+' WHERE CoObject=@datatype AND CoObjectTypeID=@CoObjectTypeID AND masterID=@masterID;SELECT distinct syscolumns.name as FieldName,N.DisplayName,FieldValue='''',N.ShowType as FieldType,N.Digital as DecimalLength FROM syscolumns  left join (select * from CRM_CustomFieldConfig where ConfigType=@FormID) as N on N.Name=syscolumns.name where syscolumns.id = OBJECT_ID('''+@TableName+''')';\r\n                                    EXEC SP_EXECUTESQL @SQL,N'@CoObjectTypeID varchar(30),@datatype varchar(30),@masterID INT,@FormID int',@CoObjectTypeID,@datatype,@masterID,@FormID;\r\n                                END";
                using ( DbCommand cmd = DbInstance.GetSqlStringCommand( selectSql ) )
                {
                    DbInstance.AddInParameter( cmd, "FormID", DbType.Int32, formid );
                    DbInstance.AddInParameter( cmd, "masterID", DbType.Int32, masterid );
                    DbInstance.AddInParameter( cmd, "CoObjectTypeID", DbType.String, coObjectId );
                    DbInstance.AddInParameter( cmd, "@datatype", DbType.String, datatype );

                    DataSet dsResult = DbInstance.ExecuteDataSet( cmd );
                    // Fewer than two result sets means the table does not exist. The method then
                    // returns null and an empty dictionary.
                    if ( dsResult.Tables.Count > 1 )
                    {
                        var dtValue = dsResult.Tables[ 0 ];
                        var dtField = dsResult.Tables[ 1 ];
                        if ( dtField != null )
                        {
                            // Each column that appears in the value table is renamed to its
                            // configured display name, or to its own name plus "_NoDisplay" when
                            // no display name is set. Unconfigured columns have a NULL
                            // DisplayName, which ToString turns into "", so ID becomes
                            // "ID_NoDisplay".
                            foreach ( DataRow dr in dtField.Rows )
                            {
                                if ( dtValue.Columns.Contains( dr[ "FieldName" ].ToString() ) )
                                {
                                    // The key is the new column name and the value is { FieldType,
                                    // DecimalLength }. For example, a column configured with
                                    // DisplayName "Total" and Digital 2 maps "Total" to { its
                                    // ShowType, "2" }. If two columns share a display name, Add
                                    // throws, and the call ends in a ProgramException.
                                    dicFields.Add( string.IsNullOrWhiteSpace( dr[ "DisplayName" ].ToString() ) ? dr[ "FieldName" ].ToString() + "_NoDisplay" : dr[ "DisplayName" ].ToString(), new string[] { dr[ "FieldType" ].ToString(), dr[ "DecimalLength" ].ToString() } );
                                    // The rename must use the same key as the dictionary entry
                                    // just added, so that callers can look up a column's type from
                                    // its new name.
                                    dtValue.Columns[ dr[ "FieldName" ].ToString() ].ColumnName = string.IsNullOrWhiteSpace( dr[ "DisplayName" ].ToString() ) ? dr[ "FieldName" ].ToString() + "_NoDisplay" : dr[ "DisplayName" ].ToString();
                                }
                            }
                        }
                        fieldProperty = dicFields;
                        return dtValue;
                    }
                    fieldProperty = dicFields;
                    return null;
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
        }

        #endregion

        #region 更新表单数据

        /// <summary>
        /// 更新动态表单值
        /// </summary>
        /// <param name="CurrentTypeId">当前登录的类型ID</param>
        /// <param name="formid">表单ID</param>
        /// <param name="coObjectId">交互对象ID</param>
        /// <param name="datatype">表单数据类型</param>
        /// <param name="valueXML">字段数据XML</param>
        /// <param name="checkRepeat">是否判断重复数据</param>
        /// <param name="valueId">一般为空，用于单据表</param>
        /// <param name="isForLog">是否为日志记录服务端保存表单数据</param>
        /// <returns></returns>
        public int UpdateValue( string CurrentTypeId, int formid, string coObjectId, FormDataType datatype, string valueXML, bool checkRepeat = true, int? valueId = null, bool isForLog = false )
        {
            try
            {
                // isForLog switches to a logging procedure that also needs the previous editor and
                // modification time.
                string mSql = "spCRM_SetFormMasterValue";
                if ( isForLog )
                {
                    mSql = "spCRM_SetFormMasterValue_ForLog";
                }
                using ( DbCommand cmd = DbInstance.GetStoredProcCommand( mSql ) )
                {
                    DbInstance.AddInParameter( cmd, "@FormID", DbType.Int32, formid );
                    DbInstance.AddInParameter( cmd, "@CoObjectTypeID", DbType.String, coObjectId );
                    // valueId may be null; the procedure receives it as given.
                    DbInstance.AddInParameter( cmd, "@ValueID", DbType.Int32, valueId );
                    DbInstance.AddInParameter( cmd, "@CheckRepeat", DbType.Boolean, checkRepeat );
                    DbInstance.AddInParameter( cmd, "@datatype", DbType.String, datatype );
                    DbInstance.AddInParameter( cmd, "@valueXML", DbType.String, valueXML );
                    DbInstance.AddInParameter( cmd, "@CreatorTypeID", DbType.String, CurrentTypeId );
                    // The previous editor and time are read on a separate command before the save
                    // runs, and outside any transaction.
                    if ( isForLog )
                    {
                        GetFormCreatorAndTime( datatype, coObjectId, CurrentTypeId, formid,out var firstData_Modifer,out var firstData_ModifyDate);
                        DbInstance.AddInParameter( cmd, "@firstData_Modifer", DbType.String, firstData_Modifer);
                        DbInstance.AddInParameter( cmd, "@firstData_ModifyDate", DbType.DateTime, firstData_ModifyDate );
                    }
                    // The procedure reports the master row ID through @masterid (4 bytes). The
                    // value is read back after execution and is the method's result, which callers
                    // can pass on as masterId to the detail updaters.
                    DbInstance.AddOutParameter( cmd, "@masterid", DbType.Int32, 4 );
                    DbInstance.ExecuteNonQuery( cmd );
                    return Convert.ToInt32( DbInstance.GetParameterValue( cmd, "@masterid" ) );
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
        }

        /// <summary>
        /// 更新附属表单明细数据
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <param name="valueXML"></param>
        public void UpdateDetailValues( string CurrentTypeID, int formid, int masterId, string coObjectId, FormDataType datatype, string valueXML )
        {
            try
            {
                // Sends the whole detail XML in one string to spCRM_UpdateFormDetailValue, which
                // does the parsing on the server. UpdateDetailValues1 below does the same work in
                // C# instead.
                using ( DbCommand cmd = DbInstance.GetStoredProcCommand( "spCRM_UpdateFormDetailValue" ) )
                {
                    DbInstance.AddInParameter( cmd, "formid", DbType.Int32, formid );
                    DbInstance.AddInParameter( cmd, "masterId", DbType.Int32, masterId );
                    DbInstance.AddInParameter( cmd, "CoObjectTypeID", DbType.String, coObjectId );
                    DbInstance.AddInParameter( cmd, "datatype", DbType.String, datatype );
                    DbInstance.AddInParameter( cmd, "CreatorTypeID", DbType.String, CurrentTypeID );
                    DbInstance.AddInParameter( cmd, "valueXML", DbType.String, valueXML );
                    DbInstance.ExecuteNonQuery( cmd );
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
        }

        /// <summary>
        /// 更新附属表单明细数据
        /// </summary>
        /// <param name="masterId"></param>
        /// <param name="formId"></param>
        /// <param name="valueXML"></param>
        public void UpdateDetailValues1(string CurrentTypeID, int formid, int masterId, string coObjectId, FormDataType datatype, params string[] valueXML)
        {
            try
            {
                // Each string in valueXML describes one detail tab. Its root element has a Prefix
                // attribute and Details children, and each Details element holds Field elements
                // with Name and Value. All tabs are written in one transaction.
                using (DbConnection conn = DbInstance.CreateConnection())
                {
                    // The {0} and {1} placeholders receive the table name and a quoted list of
                    // field names. The query returns each listed name that really exists as a
                    // column, together with its SQL type name.
                    var sqlExistedColumns = "SELECT a.name,a.[length],b.name AS typename FROM syscolumns AS a \r\n                                LEFT JOIN systypes AS b ON a.xtype=b.xtype and a.xusertype=b.xusertype\r\n                                WHERE a.id=OBJECT_ID('{0}') AND a.name IN({1})";
                    // This deletes every existing detail row for the object and master row in the
                    // tab's table before the new rows are inserted, so each save replaces the
                    // whole tab.
                    var sqlDeleteDetailRows = "DELETE {0} WHERE CoObject=@datatype AND CoObjectTypeID=@CoObjectTypeID AND masterID=@masterId";
                    var sqlInsertDetailRows = "INSERT INTO {0} ( CoObject ,CoObjectTypeID ,masterID,{1}) VALUES(@datatype,@CoObjectTypeID,@masterId,{2})";

                    // The commands are created once and reused for every tab; only their text and
                    // parameters change inside the loop.
                    DbCommand cmdExistedColumns = DbInstance.GetSqlStringCommand(sqlExistedColumns);
                    DbCommand cmdDeleteDetailRows = DbInstance.GetSqlStringCommand(sqlDeleteDetailRows);
                    DbInstance.AddInParameter(cmdDeleteDetailRows, "datatype", DbType.String, datatype);
                    DbInstance.AddInParameter(cmdDeleteDetailRows, "CoObjectTypeID", DbType.String, coObjectId);
                    DbInstance.AddInParameter(cmdDeleteDetailRows, "masterId", DbType.Int32, masterId);

                    DbCommand cmdInsertDetailRows = DbInstance.GetSqlStringCommand(sqlInsertDetailRows);
                    DbCommand cmdCreateSubTableCoObject = DbInstance.GetStoredProcCommand("spCRM_CreateSubTableCoObject");
                    DbInstance.AddInParameter(cmdCreateSubTableCoObject, "formid", DbType.Int32, formid);
                    DbInstance.AddInParameter(cmdCreateSubTableCoObject, "masterId", DbType.Int32, masterId);
                    DbInstance.AddInParameter(cmdCreateSubTableCoObject, "CoObjectTypeID", DbType.String, coObjectId);
                    DbInstance.AddInParameter(cmdCreateSubTableCoObject, "datatype", DbType.String, datatype);
                    DbInstance.AddInParameter(cmdCreateSubTableCoObject, "CreatorTypeID", DbType.String, CurrentTypeID);
                    // The tbPrefix value is only a placeholder; it is reset to each tab's prefix
                    // before every call.
                    DbInstance.AddInParameter(cmdCreateSubTableCoObject, "tbPrefix", DbType.Int32, 0);

                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, the parser does not fetch external DTDs or entities while
                    // loading the XML.
                    xmlDoc.XmlResolver = null;
                    string tbPrefix, tableName, fieldName;
                    List<string> fields;
                    List<string> fieldsParameter = new List<string>();
                    conn.Open();
                    // All four commands are bound to this connection and transaction below. Any
                    // exception rolls back every tab written so far.
                    DbTransaction tran = conn.BeginTransaction();
                    {
                        try
                        {
                            cmdExistedColumns.Connection = conn;
                            cmdExistedColumns.Transaction = tran;

                            cmdDeleteDetailRows.Connection = conn;
                            cmdDeleteDetailRows.Transaction = tran;

                            cmdInsertDetailRows.Connection = conn;
                            cmdInsertDetailRows.Transaction = tran;

                            cmdCreateSubTableCoObject.Connection = conn;
                            cmdCreateSubTableCoObject.Transaction = tran;

                            // An empty valueXML array opens and commits an empty transaction.
                            // Blank strings are skipped without touching any table.
                            foreach (var xmlValue in valueXML)
                            {
                                if (string.IsNullOrWhiteSpace(xmlValue))
                                    continue;
                                xmlDoc.LoadXml(xmlValue);
                                XmlElement eleRoot = xmlDoc.DocumentElement;
                                // The parse and reprint normalize the prefix, so "02" becomes "2".
                                // A missing or non-numeric Prefix throws, and that rolls back the
                                // whole save.
                                tbPrefix = int.Parse(eleRoot.Attributes["Prefix"].Value).ToString();
                                // Prefix "1" maps to the unprefixed table. For form 7 with prefix
                                // "3", the name is dbo.CRM_CustomTableDetail7_3.
                                tableName = string.Format("dbo.CRM_CustomTableDetail{0}{1}", formid, tbPrefix == "1" ? null : "_" + tbPrefix);
                                // The delete runs even when the tab has no Details nodes, so
                                // sending a tab with no rows clears it.
                                cmdDeleteDetailRows.CommandText = string.Format(sqlDeleteDetailRows, tableName);
                                cmdDeleteDetailRows.ExecuteNonQuery();
                                var nodes = eleRoot.SelectNodes("Details");
                                if (nodes.Count > 0)
                                {
                                    // Field names are taken only from the first Details node. Each
                                    // is written as a SQL string literal with doubled quotes, so
                                    // O'x becomes 'O''x'.
                                    fields = nodes[0].SelectNodes("Field/Name").Cast<XmlNode>().Select(node => {
                                        return string.Format("'{0}'",node.InnerText.Replace("'", "''"));
                                    }).ToList();
                                    cmdExistedColumns.CommandText = string.Format(sqlExistedColumns, tableName, string.Join(",", fields));
                                    DbDataReader rd = cmdExistedColumns.ExecuteReader();
                                    // The insert's parameters are rebuilt for each tab because
                                    // each tab's table has its own columns.
                                    cmdInsertDetailRows.Parameters.Clear();
                                    DbInstance.AddInParameter(cmdInsertDetailRows, "datatype", DbType.String, datatype);
                                    DbInstance.AddInParameter(cmdInsertDetailRows, "CoObjectTypeID", DbType.String, coObjectId);
                                    DbInstance.AddInParameter(cmdInsertDetailRows, "masterId", DbType.Int32, masterId);

                                    // The list is reused: its quoted names are replaced with the
                                    // real column names in the order syscolumns returns them.
                                    // Names that are not columns are dropped. fields and
                                    // fieldsParameter are filled in the same loop, so they stay
                                    // index-aligned, and the column list lines up with the VALUES
                                    // list.
                                    fields.Clear();
                                    fieldsParameter.Clear();
                                    while (rd.Read())
                                    {
                                        fieldName = rd["name"].ToString();
                                        fields.Add(fieldName);
                                        DbType dbtype;
                                        // Every parameter is sent as a string. For datetime and
                                        // numeric columns the value is wrapped in ISDATE or
                                        // ISNUMERIC, so text the server cannot read becomes NULL
                                        // instead of failing the insert. Only the exact type names
                                        // "datetime" and "numeric" get this wrapping; any other
                                        // type uses the plain parameter.
                                        switch (rd["typename"].ToString().ToLower())
                                        {
                                            case "datetime":
                                                dbtype = DbType.String;
                                                fieldsParameter.Add(string.Format("(CASE WHEN ISDATE(@{0})=1 THEN @{0} ELSE NULL END)",fieldName));
                                                break;
                                            case "numeric":
                                                dbtype = DbType.String;
                                                fieldsParameter.Add(string.Format("(CASE WHEN ISNUMERIC(@{0})=1 THEN @{0} ELSE NULL END)", fieldName));
                                                break;
                                            default:
                                                dbtype = DbType.String;
                                                fieldsParameter.Add(string.Format("@{0}",fieldName));
                                                break;
                                        }
                                        // Each parameter starts as null; its real value is set for
                                        // each row below.
                                        DbInstance.AddInParameter(cmdInsertDetailRows, fieldName, dbtype, null);
                                    }
                                    rd.Close();
                                    rd.Dispose();
                                    // If none of the submitted names exist as columns, no rows are
                                    // inserted, but the delete above has already cleared the tab.
                                    if (fields.Count > 0)
                                    {
                                        // The insert text depends only on the tab, so it is built
                                        // once and reused for every Details row.
                                        cmdInsertDetailRows.CommandText = string.Format(sqlInsertDetailRows, tableName, "[" + string.Join("],[", fields) + "]", string.Join(",", fieldsParameter));
                                        int invalidvalues;
                                        foreach (XmlNode node in nodes)
                                        {
                                            // invalidvalues counts the fields that are missing,
                                            // have no Value element, or are blank. A value from an
                                            // earlier row never carries over, because every field
                                            // is reset here.
                                            invalidvalues = 0;
                                            foreach (var fName in fields)
                                            {
                                                var subNode = node.SelectSingleNode(string.Format("Field[Name=\"{0}\"]", fName));
                                                if (subNode != null)
                                                {
                                                    subNode = subNode[ "Value" ];
                                                    if (subNode != null && !string.IsNullOrWhiteSpace(subNode.InnerText))
                                                    {
                                                        DbInstance.SetParameterValue(cmdInsertDetailRows, fName, subNode.InnerText);
                                                    }
                                                    else
                                                    {
                                                        invalidvalues++;
                                                        DbInstance.SetParameterValue(cmdInsertDetailRows, fName,null);
                                                    }
                                                }
                                                else
                                                {
                                                    invalidvalues++;
                                                    DbInstance.SetParameterValue(cmdInsertDetailRows, fName, null);
                                                }
                                            }
                                            // A row is inserted only if at least one field has
                                            // content. With 3 columns and all 3 blank,
                                            // invalidvalues is 3, which is not below 3, so the row
                                            // is skipped; with one field filled, 2 < 3 and the row
                                            // is inserted.
                                            if (invalidvalues < fields.Count)
                                            {
                                                cmdInsertDetailRows.ExecuteNonQuery();
                                            }
                                        }
                                    }
                                }
                                // The procedure runs once per tab, after that tab's rows, with the
                                // tab's prefix, even when no row was inserted.
                                DbInstance.SetParameterValue(cmdCreateSubTableCoObject, "tbPrefix", tbPrefix);
                                cmdCreateSubTableCoObject.ExecuteNonQuery();
                            }
                            tran.Commit();
                        }
                        catch (Exception)
                        {
                            // The rollback undoes every tab of this call, and the exception
                            // continues to the outer handlers, which log and wrap it.
                            tran.Rollback();
                            throw;
                        }
                        finally
                        {
                            conn.Close();
                        }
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
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存明细表数据-同时保存日志
        /// </summary>
        /// <param name="CurrentTypeID"></param>
        /// <param name="formid"></param>
        /// <param name="masterId"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <param name="valueXML"></param>
        public void UpdateDetailValues_ForLog( string CurrentTypeID, int formid, int masterId, string coObjectId, FormDataType datatype, params string[] valueXML )
        {
            try
            {
                using ( DbConnection conn = DbInstance.CreateConnection() )
                {
                    // The previous editor and time are fetched once, before the transaction opens,
                    // and are shared by every tab and row in this call.
                    GetFormCreatorAndTime( datatype, coObjectId, CurrentTypeID, formid, out var firstData_Modifer, out var firstData_ModifyDate );
                    var sqlExistedColumns = "SELECT a.name,a.[length],b.name AS typename FROM syscolumns AS a \r\n                                LEFT JOIN systypes AS b ON a.xtype=b.xtype and a.xusertype=b.xusertype\r\n                                WHERE a.id=OBJECT_ID('{0}') AND a.name IN({1})";
                    // After the row is inserted, scope_identity() puts the new row's ID into @id.
                    // The per-field log statements in {3} then use @id as the DetailID.
                    var sqlInsertDetailRows = @"INSERT INTO {0} ( CoObject ,CoObjectTypeID ,masterID,{1}) VALUES(@datatype,@CoObjectTypeID,@masterId,{2});
                                        declare @id int
                                        set @id=scope_identity()
                                        {3}";
                    // Writes one log row per field for a newly inserted detail row. It records the
                    // same value expression that was inserted, the current time and the current
                    // user, with the tab prefix stored as DetailTabIndex.
                    var sqlInsertSingleFields = @"Insert Into CRM_AllowModifyField_Log(CoObject,CoObjectTypeID,FormID,DetailID,FieldName,FiledValue,ModifyDate,Modifier,DetailTabIndex)
                                            VALUES(@datatype,@CoObjectTypeID,@formId,@id,'{0}',{1},getdate(),@CreatorTypeID,@tbPrefix);
                                            ";

                    // The per-field log statements ({2}) come before the UPDATE, so they compare
                    // against and copy the values stored before this save.
                    var sqlUpdateDetailRows = @"{2}
                                          UPDATE {0} SET {1} WHERE ID=@id;";
                    // For each field, if no log row exists yet for this field, it first records
                    // the stored value as a baseline, stamped with the previous editor and time.
                    // It then logs the incoming value with the current time and user, but only
                    // when the value differs from the stored one; two NULLs count as equal.
                    var sqlUpdateSingleFields = @"IF NOT EXISTS(SELECT 1 FROM CRM_AllowModifyField_Log WHERE CoObject=@datatype AND CoObjectTypeID=@CoObjectTypeID AND FormID=@formId AND DetailID=@id AND FieldName='{0}' AND DetailTabIndex=@tbPrefix)
                                            BEGIN
	                                            Insert Into CRM_AllowModifyField_Log(CoObject,CoObjectTypeID,FormID,DetailID,FieldName,FiledValue,ModifyDate,Modifier,DetailTabIndex)
	                                            SELECT @datatype,@CoObjectTypeID,@formId,@id,'{0}',[{0}],@firstData_ModifyDate,@firstData_Modifer,@tbPrefix FROM {2} WHERE ID=@id
                                            END
                                            --判断数据是否被修改
                                            IF NOT EXISTS(SELECT 1 FROM {2} WHERE ID=@id and ([{0}]={1} or ([{0}] is null and {1} is null)))
                                            BEGIN
                                                Insert Into CRM_AllowModifyField_Log(CoObject,CoObjectTypeID,FormID,DetailID,FieldName,FiledValue,ModifyDate,Modifier,DetailTabIndex)
                                                VALUES(@datatype,@CoObjectTypeID,@formId,@id,'{0}',{1},getdate(),@CreatorTypeID,@tbPrefix)
                                            END
                                            ";

                    DbCommand cmdExistedColumns = DbInstance.GetSqlStringCommand( sqlExistedColumns );
                    DbCommand cmdInsertDetailRows = DbInstance.GetSqlStringCommand( sqlInsertDetailRows );
                    DbCommand cmdUpdateDetailRows = DbInstance.GetSqlStringCommand( sqlUpdateDetailRows );
                    DbCommand cmdCreateSubTableCoObject = DbInstance.GetStoredProcCommand( "spCRM_CreateSubTableCoObject" );
                    DbInstance.AddInParameter( cmdCreateSubTableCoObject, "formid", DbType.Int32, formid );
                    DbInstance.AddInParameter( cmdCreateSubTableCoObject, "masterId", DbType.Int32, masterId );
                    DbInstance.AddInParameter( cmdCreateSubTableCoObject, "CoObjectTypeID", DbType.String, coObjectId );
                    DbInstance.AddInParameter( cmdCreateSubTableCoObject, "datatype", DbType.String, datatype );
                    DbInstance.AddInParameter( cmdCreateSubTableCoObject, "CreatorTypeID", DbType.String, CurrentTypeID );
                    DbInstance.AddInParameter( cmdCreateSubTableCoObject, "tbPrefix", DbType.Int32, 0 );

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    string tbPrefix, tableName, fieldName;
                    List<string> fields;
                    List<string> fieldsParameter = new List<string>();
                    conn.Open();
                    DbTransaction tran = conn.BeginTransaction();
                    {
                        try
                        {
                            cmdExistedColumns.Connection = conn;
                            cmdExistedColumns.Transaction = tran;

                            cmdInsertDetailRows.Connection = conn;
                            cmdInsertDetailRows.Transaction = tran;

                            cmdUpdateDetailRows.Connection = conn;
                            cmdUpdateDetailRows.Transaction = tran;

                            cmdCreateSubTableCoObject.Connection = conn;
                            cmdCreateSubTableCoObject.Transaction = tran;

                            foreach ( var xmlValue in valueXML )
                            {
                                if ( string.IsNullOrWhiteSpace( xmlValue ) )
                                    continue;
                                xmlDoc.LoadXml( xmlValue );
                                XmlElement eleRoot = xmlDoc.DocumentElement;
                                // The prefix is parsed as in UpdateDetailValues1. Unlike that
                                // method, nothing is deleted here: existing rows are updated in
                                // place.
                                tbPrefix = int.Parse( eleRoot.Attributes[ "Prefix" ].Value ).ToString();
                                tableName = string.Format( "dbo.CRM_CustomTableDetail{0}{1}", formid, tbPrefix == "1" ? null : "_" + tbPrefix );
                                var nodes = eleRoot.SelectNodes( "Details" );
                                if ( nodes.Count > 0 )
                                {
                                    fields = nodes[ 0 ].SelectNodes( "Field/Name" ).Cast<XmlNode>().Select( node =>
                                    {
                                        return string.Format( "'{0}'", node.InnerText.Replace( "'", "''" ) );
                                    } ).ToList();
                                    cmdExistedColumns.CommandText = string.Format( sqlExistedColumns, tableName, string.Join( ",", fields ) );
                                    DbDataReader rd = cmdExistedColumns.ExecuteReader();
                                    // Both commands get their parameters rebuilt for each tab. The
                                    // update command also needs the baseline editor and time and a
                                    // placeholder id that is overwritten for each row.
                                    cmdInsertDetailRows.Parameters.Clear();
                                    DbInstance.AddInParameter( cmdInsertDetailRows, "datatype", DbType.String, datatype );
                                    DbInstance.AddInParameter( cmdInsertDetailRows, "CoObjectTypeID", DbType.String, coObjectId );
                                    DbInstance.AddInParameter( cmdInsertDetailRows, "masterId", DbType.Int32, masterId );
                                    DbInstance.AddInParameter( cmdInsertDetailRows, "formId", DbType.Int32, formid );
                                    DbInstance.AddInParameter( cmdInsertDetailRows, "CreatorTypeID", DbType.String, CurrentTypeID );
                                    DbInstance.AddInParameter( cmdInsertDetailRows, "tbPrefix", DbType.Int32, tbPrefix );
                                    cmdUpdateDetailRows.Parameters.Clear();
                                    DbInstance.AddInParameter( cmdUpdateDetailRows, "datatype", DbType.String, datatype );
                                    DbInstance.AddInParameter( cmdUpdateDetailRows, "CoObjectTypeID", DbType.String, coObjectId );
                                    DbInstance.AddInParameter( cmdUpdateDetailRows, "formId", DbType.Int32, formid );
                                    DbInstance.AddInParameter( cmdUpdateDetailRows, "CreatorTypeID", DbType.String, CurrentTypeID );
                                    DbInstance.AddInParameter( cmdUpdateDetailRows, "tbPrefix", DbType.Int32, tbPrefix );
                                    DbInstance.AddInParameter( cmdUpdateDetailRows, "firstData_ModifyDate", DbType.DateTime, firstData_ModifyDate);
                                    DbInstance.AddInParameter( cmdUpdateDetailRows, "firstData_Modifer", DbType.String, firstData_Modifer);
                                    DbInstance.AddInParameter( cmdUpdateDetailRows, "id", DbType.Int32, 0 );

                                    fields.Clear();
                                    fieldsParameter.Clear();
                                    while ( rd.Read() )
                                    {
                                        fieldName = rd[ "name" ].ToString();
                                        fields.Add( fieldName );
                                        DbType dbtype;
                                        // Unlike UpdateDetailValues1, datetime and numeric columns
                                        // are bound as DateTime and Decimal. The ISDATE and
                                        // ISNUMERIC wrapping in the SQL text stays the same.
                                        switch ( rd[ "typename" ].ToString().ToLower() )
                                        {
                                            case "datetime":
                                                dbtype = DbType.DateTime;
                                                fieldsParameter.Add( string.Format( "(CASE WHEN ISDATE(@{0})=1 THEN @{0} ELSE NULL END)", fieldName ) );
                                                break;
                                            case "numeric":
                                                dbtype = DbType.Decimal;
                                                fieldsParameter.Add( string.Format( "(CASE WHEN ISNUMERIC(@{0})=1 THEN @{0} ELSE NULL END)", fieldName ) );
                                                break;
                                            default:
                                                dbtype = DbType.String;
                                                fieldsParameter.Add( string.Format( "@{0}", fieldName ) );
                                                break;
                                        }
                                        // The same field parameter is added to both commands, so
                                        // the value loop below works whichever command the row
                                        // uses.
                                        DbInstance.AddInParameter( cmdInsertDetailRows, fieldName, dbtype, null );
                                        DbInstance.AddInParameter( cmdUpdateDetailRows, fieldName, dbtype, null );
                                    }
                                    rd.Close();
                                    rd.Dispose();
                                    if ( fields.Count > 0 )
                                    {
                                        foreach ( XmlNode node in nodes )
                                        {
                                            // Every Details node is expected to carry a DataId
                                            // attribute. An empty value or "0" means a new row;
                                            // anything else is the ID of an existing row. A node
                                            // without the attribute throws here and rolls back the
                                            // whole save.
                                            string id = node.Attributes[ "DataId" ].Value;
                                            DbCommand currentRowCmd;
                                            if ( string.IsNullOrEmpty(id) || id == "0")
                                            {
                                                // The insert text and its per-field log statements
                                                // are rebuilt for every new row, in the same column
                                                // order as fieldsParameter.
                                                string sqlInsertSingleField = "";
                                                for ( int i = 0; i < fields.Count; i++ )
                                                {
                                                    sqlInsertSingleField += string.Format( sqlInsertSingleFields, fields[ i ], fieldsParameter[ i ] );
                                                }
                                                cmdInsertDetailRows.CommandText = string.Format( sqlInsertDetailRows, tableName, "[" + string.Join( "],[", fields ) + "]", string.Join( ",", fieldsParameter ), sqlInsertSingleField );
                                                currentRowCmd = cmdInsertDetailRows;
                                            }
                                            else
                                            {
                                                // For an existing row, builds "[col]=expr" pairs for
                                                // the UPDATE and one compare-and-log block per
                                                // field, all from the same index-aligned lists.
                                                List<string> fieldUpdateParams = new List<string>();
                                                string sqlUpdateSingleField = "";
                                                for ( int i = 0; i < fields.Count; i++ )
                                                {
                                                    fieldUpdateParams.Add( string.Format("[{0}]={1}",fields[i],fieldsParameter[i]));
                                                    sqlUpdateSingleField += string.Format( sqlUpdateSingleFields, fields[i], fieldsParameter[i],tableName );
                                                }
                                                cmdUpdateDetailRows.CommandText = string.Format( sqlUpdateDetailRows, tableName, string.Join( ",", fieldUpdateParams ), sqlUpdateSingleField );
                                                // The string DataId is bound to the Int32 id
                                                // parameter.
                                                DbInstance.SetParameterValue( cmdUpdateDetailRows, "id", id );
                                                currentRowCmd = cmdUpdateDetailRows;
                                            }
                                            // Missing, empty or blank values are sent as NULL.
                                            // This variant does not skip rows whose fields are all
                                            // blank, so every Details node is inserted or updated.
                                            foreach ( var fName in fields )
                                            {
                                                var subNode = node.SelectSingleNode( string.Format( "Field[Name=\"{0}\"]", fName ) );
                                                if ( subNode != null )
                                                {
                                                    subNode = subNode[ "Value" ];
                                                    if ( subNode != null && !string.IsNullOrWhiteSpace( subNode.InnerText ) )
                                                    {
                                                        DbInstance.SetParameterValue( currentRowCmd, fName, subNode.InnerText );
                                                    }
                                                    else
                                                    {
                                                        DbInstance.SetParameterValue( currentRowCmd, fName, null );
                                                    }
                                                }
                                                else
                                                {
                                                    DbInstance.SetParameterValue( currentRowCmd, fName, null );
                                                }
                                            }
                                            // One execution writes the row and all its field log
                                            // entries together.
                                            currentRowCmd.ExecuteNonQuery();
                                        }

                                    }
                                }
                                // As in UpdateDetailValues1, the procedure runs once per tab with
                                // the tab's prefix.
                                DbInstance.SetParameterValue( cmdCreateSubTableCoObject, "tbPrefix", tbPrefix );
                                cmdCreateSubTableCoObject.ExecuteNonQuery();
                            }
                            tran.Commit();
                        }
                        catch ( Exception )
                        {
                            tran.Rollback();
                            throw;
                        }
                        finally
                        {
                            conn.Close();
                        }
                    }
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
        }

        /// <summary>
        /// 获取表单中的创建者和时间
        /// </summary>
        /// <param name="datatype"></param>
        /// <param name="coObjectId"></param>
        public void GetFormCreatorAndTime( FormDataType datatype,string coObjectId, string curUserTypeId,int formid,out string creatorTypeId,out DateTime creatTime )
        {
            // The defaults are the current user and the local time. They are kept for any data
            // type other than the four handled below.
            creatorTypeId = curUserTypeId;
            creatTime = DateTime.Now;
            string sql = "";
            // Each handled type reads the last modification time and the editor from the object's
            // own table. The editor is EditorTypeID, or CreatorTypeID when EditorTypeID is NULL.
            switch ( datatype )
            {
                case FormDataType.UpdateCoObjectActivity:
                    sql = "SELECT @firstData_ModifyDate=ModifyDate,@firstData_Modifer=ISNULL(EditorTypeID,CreatorTypeID) FROM CRM_Activity WHERE TypeID=@CoObjectTypeID";
                    break;
                case FormDataType.UpdateCoObjectFee:
                    sql = "SELECT @firstData_ModifyDate=ModifyDate,@firstData_Modifer=ISNULL(EditorTypeID,CreatorTypeID) FROM CRM_Fee WHERE TypeID=@CoObjectTypeID";
                    break;
                case FormDataType.UpdateCoObjectApproval:
                    // For approvals, if workflow step rows exist for this form, the most recent
                    // step's employee and time are used; otherwise the workflow instance's creator
                    // and modification time are used.
                    sql = @"IF EXISTS(SELECT 1 FROM WF_Instance_StepInfo a INNER JOIN WF_Instance_Steps b ON a.TypeID=@CoObjectTypeID AND a.TypeID=b.TypeID AND a.NodeID=b.NodeID WHERE FormID=@FormID)
				                SELECT TOP 1 @firstData_Modifer=EmployeeTypeID,@firstData_ModifyDate=ModifyDate FROM WF_Instance_StepInfo a INNER JOIN WF_Instance_Steps b ON a.TypeID=@CoObjectTypeID AND a.TypeID=b.TypeID AND a.NodeID=b.NodeID WHERE FormID=@FormID ORDER BY ModifyDate DESC
			                ELSE
				                SELECT @firstData_ModifyDate=ModifyDate,@firstData_Modifer=CreatorTypeID FROM dbo.WF_Instance WHERE TypeID=@CoObjectTypeID";
                    break;
                case FormDataType.UpdateCoObjectTask:
                    sql = "SELECT @firstData_ModifyDate=ModifyDate,@firstData_Modifer=ISNULL(EditorTypeID,CreatorTypeID) FROM CRM_MyTask WHERE TypeID=@CoObjectTypeID";
                    break;
            }
            // When no query applies, no database call is made and the defaults are returned.
            if ( !string.IsNullOrEmpty( sql ) )
            {
                using ( DbCommand cmd = DbInstance.GetSqlStringCommand( sql ) )
                {
                    DbInstance.AddInParameter( cmd, "@CoObjectTypeID", DbType.String, coObjectId );
                    DbInstance.AddInParameter( cmd, "@FormID", DbType.Int32, formid );
                    // The editor comes back through an output parameter limited to 50 characters.
                    DbInstance.AddOutParameter( cmd, "@firstData_Modifer", DbType.String, 50 );
                    DbInstance.AddOutParameter( cmd, "@firstData_ModifyDate", DbType.DateTime, 50 );
                    DbInstance.ExecuteNonQuery( cmd );
                    // If no row matches, the output parameters stay DBNull: the editor becomes an
                    // empty string and the time keeps its default of the current time.
                    creatorTypeId = DbInstance.GetParameterValue( cmd, "@firstData_Modifer" ).ToString();
                    object modifyDate = DbInstance.GetParameterValue( cmd, "@firstData_ModifyDate" );
                    if ( modifyDate != null && modifyDate != DBNull.Value )
                    {
                        creatTime = Convert.ToDateTime( modifyDate );
                    }
                }
            }
        }

        #endregion

        #region 删除表单值

        /// <summary>
        /// 删除动态表单值
        /// </summary>
        /// <param name="fieldtype"></param>
        /// <param name="templateid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        public void DeleteValue( FormFieldType fieldtype, int templateid, string coObjectId, FormDataType datatype )
        {
            try
            {
                // Same form lookup as SelectValue. The delete removes every master row for the
                // object and data type, touches no detail table, and does nothing when the form or
                // table cannot be found.
                string deleteSql = @"DECLARE @FormID INT ;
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

                using ( DbCommand cmd = DbInstance.GetSqlStringCommand( deleteSql ) )
                {
                    DbInstance.AddInParameter( cmd, "FieldType", DbType.Int32, fieldtype );
                    DbInstance.AddInParameter( cmd, "CoTemplateID", DbType.Int32, templateid );
                    DbInstance.AddInParameter( cmd, "CoObjectTypeID", DbType.String, coObjectId );
                    DbInstance.AddInParameter( cmd, "datatype", DbType.String, datatype );

                    // There is no row count or result, so callers cannot tell whether anything was
                    // deleted.
                    DbInstance.ExecuteNonQuery( cmd );
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
        }

        /// <summary>
        /// 删除MobileCRM表单值
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        public void DeleteValue( int formid, string coObjectId, FormDataType datatype )
        {
            try
            {
                // Same delete, but with the form ID supplied directly instead of looked up from a
                // position and template.
                string deleteSql = @"DECLARE @TableName SYSNAME ;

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

                using ( DbCommand cmd = DbInstance.GetSqlStringCommand( deleteSql ) )
                {
                    DbInstance.AddInParameter( cmd, "FormID", DbType.Int32, formid );
                    DbInstance.AddInParameter( cmd, "CoObjectTypeID", DbType.String, coObjectId );
                    DbInstance.AddInParameter( cmd, "datatype", DbType.String, datatype );

                    DbInstance.ExecuteNonQuery( cmd );
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
        }

        #endregion

        #region 插入至CoForm

        /// <summary>
        /// 插入至CoForm
        /// </summary>
        /// <param name="CurrentTypeID"></param>
        /// <param name="coInfo"></param>
        public void InsertCoFrom( string CurrentTypeID, CoFormInfo coInfo )
        {
            // The form ID is spliced into the SQL text to form the stored table name, so this text
            // is built before the try. A null coInfo therefore throws here without being logged or
            // wrapped. The statement inserts a row when no row has the given ID; otherwise it only
            // updates the title.
            string sqlInsertData = @"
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
                using ( DbCommand cmd = DbInstance.GetSqlStringCommand( sqlInsertData ) )
                {
                    {
                        DbInstance.AddInParameter( cmd, "@ID", DbType.Int32, coInfo.ID );
                        // The business object type is converted to its database string before it
                        // is bound.
                        DbInstance.AddInParameter( cmd, "@coObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString( coInfo.CoObject ) );
                        DbInstance.AddInParameter( cmd, "@coObjTypeId", DbType.String, coInfo.CoObjTypeId );
                        // FormValueID is stored as otblId and FormID as infoId; the title comes
                        // from Description.
                        DbInstance.AddInParameter( cmd, "@otblId", DbType.Int32, coInfo.FormValueID );
                        DbInstance.AddInParameter( cmd, "@infoId", DbType.Int32, coInfo.FormID );
                        DbInstance.AddInParameter( cmd, "@formTitle", DbType.String, coInfo.Description );
                        DbInstance.AddInParameter( cmd, "@creatorTypeId", DbType.String, CurrentTypeID );
                    }
                    DbInstance.ExecuteNonQuery( cmd );
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message, null, -1 );
            }
        }

        #endregion

        #endregion
    }
}
