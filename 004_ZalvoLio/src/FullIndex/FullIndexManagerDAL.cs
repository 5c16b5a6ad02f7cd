/*
 * Holds the three statements on CRM_FullIndexTables that FullIndexManager forwards to: insert a
 * new entry, update an existing one by object type and id, and test whether such an entry exists.
 * The object type is always written and compared as the string from ToDBString.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Frame.Service.Logging;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.FullIndex
{
    /// <summary>
    /// 全文索引数据库访问
    /// </summary>
    internal class FullIndexManagerDAL
    {
        Database db;
        public FullIndexManagerDAL(string con)
        {
            db = new DataFactory(con).DbInstance;
        }

        internal void Insert(FullIndexInfo index)
        {
            // WriteTime and LastUpdateTime come from the server's GetDate(), so the WriteTime and
            // LastUpdateTime values on index are ignored. ID is not supplied by this statement.
            string sql = @"
                INSERT INTO CRM_FullIndexTables
                    ( Title, IndexContent, CobjectId, CobjectType, CobjectCreateTime, ParentId, WriteTime, LastUpdateTime,CreatorTypeId,StyleTypeID )
                VALUES
                    ( @Title, @IndexContent, @CobjectId, @CobjectType, @CobjectCreateTime, @ParentId, GetDate(), GetDate(),@CreatorTypeId,@StyleTypeID )
            ";
            using (DbCommand cmd = db.GetSqlStringCommand(sql))
            {
                db.AddInParameter(cmd, "@Title", DbType.String, index.Title);
                db.AddInParameter(cmd, "@IndexContent", DbType.String, index.IndexContent);
                db.AddInParameter(cmd, "@CobjectId", DbType.String, index.CobjectId);
                // The enum goes in through ToDBString, so Update and SelectIsExist match on the
                // same stored form.
                db.AddInParameter(cmd, "@CobjectType", DbType.String, index.CobjectType.ToDBString());
                db.AddInParameter(cmd, "@CobjectCreateTime", DbType.DateTime, index.CobjectCreateTime);
                db.AddInParameter(cmd, "@ParentId", DbType.String, index.ParentId);
                db.AddInParameter(cmd, "@CreatorTypeId", DbType.String, index.CreatorTypeId);
                db.AddInParameter(cmd, "@StyleTypeID", DbType.String, index.StyleTypeID);

                db.ExecuteNonQuery(cmd);
            }
        }

        internal void Update(FullIndexInfo index)
        {
            // Only Title, IndexContent and LastUpdateTime change, and FwhFaqStatus is reset to 0.
            // Every row with the same type and id is updated, and none if no row matches.
            string sql = @"
                UPDATE 
                    CRM_FullIndexTables
                SET 
                    Title = @Title,
                    LastUpdateTime = GetDate(),
                    IndexContent = @IndexContent,
                    FwhFaqStatus=0
                WHERE 
                    CobjectType=@CobjectType 
                    AND CobjectId=@CobjectId
            ";
            using (DbCommand cmd = db.GetSqlStringCommand(sql))
            {
                db.AddInParameter(cmd, "@Title", DbType.String, index.Title);
                db.AddInParameter(cmd, "@IndexContent", DbType.String, index.IndexContent);
                db.AddInParameter(cmd, "@CobjectType", DbType.String, index.CobjectType.ToDBString());
                db.AddInParameter(cmd, "@CobjectId", DbType.String, index.CobjectId);

                db.ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// 判断索引是否存在
        /// </summary>
        /// <param name="cobjectID"></param>
        /// <param name="coObject"></param>
        /// <returns></returns>
        internal int SelectIsExist(String cobjectID, CrmBizObjectType coObject)
        {
            // Returns a single 1 or 0 rather than a count, so IsExist reduces to a check for 1.
            string sql = @"
                IF EXISTS(select 1 from CRM_FullIndexTables where CobjectType=@CobjectType and CobjectId=@CobjectId)
	                select 1
                else
	                select 0
            ";

            using (DbCommand cmd = db.GetSqlStringCommand(sql))
            {
                db.AddInParameter(cmd, "CobjectId", DbType.String, cobjectID);
                db.AddInParameter(cmd, "CobjectType", DbType.String, coObject.ToDBString());

                // ExecuteScalar reads the first column of the first row, which this batch always
                // fills with 1 or 0.
                return Convert.ToInt32(db.ExecuteScalar(cmd));
            }
        }

    }
}
