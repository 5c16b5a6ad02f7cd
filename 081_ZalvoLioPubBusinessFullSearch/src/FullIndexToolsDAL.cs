/*
 * Runs the SQL Server statements behind FullIndexTools. It reads whether full-text search is
 * installed, turns full-text on for the current database, creates a named catalog, and puts a
 * table's IndexContent column into a full-text index. Each setup script checks the current state
 * first, so repeating a call after it succeeded changes nothing. The table step names an existing
 * catalog, so the catalog must be created before the table is enabled. CrmCustomException passes
 * through; database errors and other errors are logged separately and rethrown as
 * ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.FullSearch
{
    /// <summary>
    /// CRM_FullIndex 相关数据访问
    /// </summary>
    public class FullIndexToolsDAL : CrmDalBase
    {
        /// <summary>
        /// SqlServer是否已安装全文索引功能
        /// </summary>
        public int SqlServerFullTextIsInstalled()
        {
            try
            {
                // serverproperty('IsFullTextInstalled') yields 1 when the full-text component is
                // installed and 0 when it is not. The scalar is converted to int and compared by
                // the caller.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("select serverproperty('IsFullTextInstalled')"))
                {
                    return Convert.ToInt32(
                        DbInstance.ExecuteScalar(cmd)
                    );
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }//End Function

        /// <summary>
        /// 启用SqlServer的全文索引功能
        /// </summary>
        public void EnableSqlFullText()
        {
            try
            {
                #region SQL Function

                // The check runs on the database of the current connection, found with Db_Name().
                // sp_fulltext_database is executed only when isfulltextenabled is 0, so an already
                // enabled database is left alone.
                const string sql = @"

                    --检查当前数据库是否开启了全文索引功能，如果没有则打开
                    if(select databaseproperty((select Db_Name()),'isfulltextenabled'))=0 
                        execute sp_fulltext_database 'enable'

                ";

                #endregion

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 创建SqlServer全文索引目录
        /// </summary>
        public void CreateSqlFullTextCatalog(string catalogName)
        {
            try
            {
                #region SQL Function

                // The name is bound as a parameter, both for the lookup in sysfulltextcatalogs and
                // for sp_fulltext_catalog. An existing catalog with that name is kept rather than
                // recreated.
                const string sql = @"

                    --检查全文索引目录是否存在，如不存在就创建
                    if not exists (select 1 from [sysfulltextcatalogs] where name = @catalogName)
	                    exec sp_fulltext_catalog @catalogName,'Create'

                ";

                #endregion

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "catalogName", DbType.String, catalogName);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 启用表的全文索引功能
        /// </summary>
        public void EnableTableFullText(string tableName, string catalogName, string keyName)
        {
            try
            {
                #region SQL Function

                // The select reads the table's full-text state from sysobjects, limited to user
                // tables (xtype 'U') with the given name. Only the catalog name decides what
                // happens next. When it is null, the script creates the index in catalogName keyed
                // on the unique index keyName, adds the IndexContent column and activates it. A
                // table that already has a catalog is left unchanged.
                const string sql = @"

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

                #endregion
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The indexed column name IndexContent is fixed in the script; only the table,
                    // catalog and key index names come from the caller.
                    DbInstance.AddInParameter(cmd, "tableName", DbType.String, tableName);
                    DbInstance.AddInParameter(cmd, "catalogName", DbType.String, catalogName);
                    DbInstance.AddInParameter(cmd, "keyName", DbType.String, keyName);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

    }//End Class
}//End Namespace
