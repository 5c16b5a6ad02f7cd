/*
 * Prepares SQL Server full-text search for a table in four steps: check whether the full-text
 * component is installed, enable full text on the current database, make sure a catalog exists,
 * then index a table's IndexContent column in that catalog and activate it. The later steps rest
 * on the earlier ones, because a table index needs a catalog and a catalog needs full text enabled
 * on the database. Each step that changes something checks the current state first, so repeating
 * it has no effect. Errors are handled like the other data classes: CrmCustomException passes
 * through, and anything else is logged and rethrown as ProgramException with code -1.
 */
using System;
using System.Data;
using System.Data.Common;

using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Db;
using ZalvoLio.Frame.Log;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;


namespace ZalvoLio.DAL
{
    public class FullIndexToolsDAL : CrmDalBase
    {
        /// <summary>
        /// Returns SERVERPROPERTY('IsFullTextInstalled') as an int, which is 1 when the full-text
        /// component is installed and 0 when it is not.
        /// </summary>
        public Int32 SqlServerFullTextIsInstalled()
        {
            string strSQL = @"select serverproperty('IsFullTextInstalled')";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSQL))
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Calls sp_fulltext_database 'enable' only when DATABASEPROPERTY reports full text as off
        /// (0) for the database named by Db_Name(). If the property comes back NULL, the comparison
        /// fails and nothing runs.
        /// </summary>
        public void EnableSqlFullText()
        {
            string SQL = @"

                    --检查当前数据库是否开启了全文索引功能，如果没有则打开
                    if(select databaseproperty((select Db_Name()),'isfulltextenabled'))=0 
                        execute sp_fulltext_database 'enable'

                ";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(SQL))
                {
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Creates the catalog with sp_fulltext_catalog unless sysfulltextcatalogs already lists
        /// that name. The name is sent as a parameter, so it needs no quoting.
        /// </summary>
        public void CreateSqlFullTextCatalog(string catalogName)
        {
            string SQL = @"

                    --检查全文索引目录是否存在，如不存在就创建
                    if not exists (select 1 from [sysfulltextcatalogs] where name = @catalogName)
	                    exec sp_fulltext_catalog @catalogName,'Create'

                ";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(SQL))
                {
                    DbInstance.AddInParameter(dbCommand, "catalogName", DbType.String, catalogName);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Finds the table by name among user tables (xtype 'U') and reads the name of its current
        /// full-text catalog. Only when that name is null does it create the index in catalogName,
        /// keyed on the unique index keyName, then add the fixed column IndexContent and activate
        /// the index. A table already indexed in any catalog is left alone, even if that catalog is
        /// not catalogName. If no such table exists, nothing is assigned and the create is still
        /// attempted, so the server error comes back as a ProgramException.
        /// </summary>
        public void EnableTableFullText(string tableName, string catalogName, string keyName)
        {
            string SQL = @"

                    declare @FullText_IsEnable int;
                    declare @FullText_FillState int;
                    declare @FullText_CatalogName varchar(100);

                    select 
	                    @FullText_IsEnable=Objectproperty([id],'tablehasactivefulltextindex'),
	                    @FullText_FillState=Objectproperty([id],'tablefulltextpopulatestatus'),
	                    @FullText_CatalogName=(select name from sysfulltextcatalogs where ftcatid=Objectproperty([id],'TableFulltextCatalogid'))
                    from
	                    sysobjects 
                    Where 
	                    xtype='U'
	                    and name=@tableName
	
                    if @FullText_CatalogName is null 
                    begin --@FullText_IsEnable:在2000、2005表现不一致
	                    exec sp_fulltext_table @tableName,'create',@catalogName,@keyName;
	                    exec sp_fulltext_column @tableName,'IndexContent','add';
                        exec sp_fulltext_table @tableName,'activate';
                    end

                ";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(SQL))
                {
                    DbInstance.AddInParameter(dbCommand, "tableName", DbType.String, tableName);
                    DbInstance.AddInParameter(dbCommand, "catalogName", DbType.String, catalogName);
                    DbInstance.AddInParameter(dbCommand, "keyName", DbType.String, keyName);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

    }
}
