/*
 * Static helpers for setting up SQL Server full-text search. Each helper creates a new
 * FullIndexToolsDAL and forwards the call, covering the install check, turning full-text on,
 * creating a catalog, and enabling a table on a catalog with a key name.
 */
using System;
using ZalvoLio.DAL;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// SqlServer Full Index Tools
    /// </summary>
    public static class FullIndexTools
    {
        /// <summary>
        /// 检查全文索引是否已经安装
        /// </summary>
        public static bool SqlServerFullTextIsInstalled
        {
            get
            {
                // Only a DAL result of exactly 1 counts as installed, so 0 or any other value
                // reads as false.
                return new FullIndexToolsDAL().SqlServerFullTextIsInstalled() == 1;
            }
        }

        /// <summary>
        /// 启用全文索引
        /// </summary>
        public static void EnableSqlServerFullText()
        {
            new FullIndexToolsDAL().EnableSqlFullText();
        }

        /// <summary>
        /// 创建全文索引目录
        /// </summary>
        /// <param name="catalogName"></param>
        public static void CreateSqlFullTextCatalog(string catalogName)
        {
            new FullIndexToolsDAL().CreateSqlFullTextCatalog(catalogName);
        }

        public static void EnableTableFullText(string tableName, string catalogName, string keyName)
        {
            new FullIndexToolsDAL().EnableTableFullText(tableName, catalogName, keyName);
        }
    }
}
