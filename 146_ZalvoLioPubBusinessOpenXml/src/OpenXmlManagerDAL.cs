/*
 * Data access for rows in CRM_PrintToWordSetting, which link export files to an object type and a
 * template id. The object type is stored as the string given by CrmBizObjectTypeDBMap. Add
 * enforces a limit of five rows per object type and template pair inside its SQL and reports the
 * outcome through an output parameter. Delete removes a row by ID, and SelectList returns the rows
 * for a pair together with the creator's employee name. Each method runs parameterised SQL through
 * DbInstance and handles errors the same way: CrmCustomException passes through, and other
 * failures are logged and rethrown as ProgramException with code -1.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.OpenXml
{
    public class OpenXmlManagerDAL : CrmDalBase
    {

        #region 客户、联系人无模版导出配置
        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="templeateId"></param>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <param name="creatorTypeId"></param>
        /// <returns></returns>
        public int Add(CrmBizObjectType obj, string templeateId,string filePath,string fileName,string creatorTypeId)
        {
            try
            {
                // Counting and inserting run in one batch. If 4 rows exist for the pair, a fifth
                // is inserted and @Error is 0. The next call counts 5, inserts nothing and sets
                // @Error to 1. CreateDate comes from the database server's clock.
                string sql = @"
                                DECLARE @mCount INT
                                SELECT @mCount = COUNT([ID]) FROM [CRM_PrintToWordSetting] WHERE [ObjectType]=@ObjectType AND [ObjectTypeTempleateId]=@ObjectTypeTempleateId
                                IF @mCount >= 5
	                                SET @Error = 1
                                ELSE
                                BEGIN	
                                    INSERT INTO [dbo].[CRM_PrintToWordSetting] ([ObjectType],
                                                    [ObjectTypeTempleateId],
                                                    [FilePath],
                                                    [FileName],CreatorTypeID,CreateDate)
                                    VALUES  (@ObjectType,
                                                @ObjectTypeTempleateId,
                                                @FilePath,
                                                @FileName,@CreatorTypeID,GETDATE()
                                                );

                                    SET @Error = 0;
                                END";


                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The enum is stored through its database string mapping, so SelectList must
                    // use the same mapping to find these rows.
                    DbInstance.AddInParameter(cmd, "ObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(obj));
                    DbInstance.AddInParameter(cmd, "ObjectTypeTempleateId", DbType.String, templeateId);
                    DbInstance.AddInParameter(cmd, "FilePath", DbType.String, filePath);
                    DbInstance.AddInParameter(cmd, "FileName", DbType.String, fileName);
                    DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, creatorTypeId);
                    // The output parameter receives the 0 or 1 set by the SQL batch.
                    DbInstance.AddOutParameter(cmd, "Error", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);
                    // The output value can only be read after the command has executed.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@Error"));

                }


            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                // Database failures are logged with the data-access message and the full
                // exception, then replaced by a ProgramException carrying only the message text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw (new ProgramException(e.Message, null, -1));
            }
            catch (Exception ex)
            {
                // Any other failure is logged as unknown and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw (new ProgramException(ex.Message, null, -1));
            }
        }

        public void Delete(int id)
        {
            try
            {
                // An ID that matches no row deletes nothing and raises no error.
                string sql =  "DELETE FROM [dbo].[CRM_PrintToWordSetting] WHERE ID=@ID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw (new ProgramException(e.Message, null, -1));
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw (new ProgramException(ex.Message, null, -1));
            }
        }
        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="templeateId"></param>
        /// <returns></returns>
        public DataTable SelectList(CrmBizObjectType obj, string templeateId)
        {
            try
            {
                // The LEFT JOIN keeps rows whose creator has no matching employee; for those rows
                // CreateorName is null.
                string sql = @"
                            SELECT a.[ID],a.[ObjectType],a.[ObjectTypeTempleateId],a.[FilePath],a.[FileName],a.[CreatorTypeID],b.[Name] AS CreateorName,a.[CreateDate] FROM [CRM_PrintToWordSetting]  AS a
                            LEFT JOIN [dbo].[CRM_Employee] AS b ON a.[CreatorTypeID] = b.[TypeID]
                            WHERE a.[ObjectType]=@ObjectType AND a.[ObjectTypeTempleateId]=@ObjectTypeTempleateId
                        ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "ObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(obj));
                    DbInstance.AddInParameter(cmd, "ObjectTypeTempleateId", DbType.String, templeateId);
                    // The query produces a single result set, which is the first table of the
                    // returned DataSet.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw (new ProgramException(e.Message, null, -1));
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw (new ProgramException(ex.Message, null, -1));
            }
        }
        #endregion



    }
}
