/*
 * Stores and reads uploaded-file records in CRM_UploadFile, plus picture rows in CRM_Gallery and
 * CRM_CommodityGallery. It can search by keyword, by file ID or by owning business object, insert
 * a batch and return the new IDs, delete, copy files from one owner to another, and move a file to
 * a new owner. Each method builds one SQL batch, gets a command from DbInstance, adds parameters
 * and runs it, so calls don't depend on one another. Business object types are turned into their
 * stored text by CrmBizObjectTypeDBMap.ToDBString before they are compared with CoObject. Every
 * method handles errors the same way: CrmCustomException passes through unchanged, and any other
 * exception is written to Logger and rethrown as ProgramException.
 */
#region
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Microsoft.Practices.EnterpriseLibrary.Data;
#endregion

namespace ZalvoLio.DAL
{
	public  class AnnexManagerDAL:CrmDalBase
	{
		/// <summary>
		/// 根据关键字查询附件记录列表
		/// </summary>
		/// <param name="filter"></param>
		/// <returns></returns>
		public DataTable SelectList(AnnexFilter filter)
		{
			try
			{
				// Because of the LEFT JOIN, files whose creator has no CRM_Employee row are still
				// returned, with CreatorName as NULL. Rows come newest first. The SQL adds no
				// wildcards around @KeyWords, so the LIKE pattern is exactly the value that
				// StringExt.ReplaceSqlInjectChar returns for filter.Keywords.
				string sql = @"
								SELECT 
									a.*,
									b.Name AS CreatorName 
								FROM 
									CRM_UploadFile a
									LEFT JOIN CRM_Employee b ON a.CreatorTypeID = b.TypeID
								WHERE
									a.FileName LIKE @KeyWords
									AND a.CoObject = @CoObjectType
									AND a.CoObjectTypeID = @CoObjectTypeID
                                Order By 
                                    a.CreateDate Desc
                                ";
				using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
				{
					DbInstance.AddInParameter(dbCommand, "@KeyWords", DbType.String, StringExt.ReplaceSqlInjectChar(filter.Keywords));
					DbInstance.AddInParameter(dbCommand, "@CoObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CobjectType));
					DbInstance.AddInParameter(dbCommand, "@CoObjectTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(filter.CobjectTypeID));
					// The batch produces a single result set, so Tables[0] holds all matches; it
					// is an empty table, not null, when nothing matches.
					return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
                // A bare throw keeps the original stack trace, so custom exceptions raised lower
                // down reach the caller as they were.
                throw;
			}
			catch (DbException ex)
			{
				Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				// Only ex.Message goes into ProgramException, so the full exception, with its type
				// and stack, exists only in the log entry written just above.
				throw new ProgramException(ex.Message);
			}
			catch (Exception ex)
			{
				Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message);
			}
		}


        /// <summary>
        /// 查询84业务对象附件图片
        /// </summary>
        /// <param name="bizType"></param>
        /// <param name="typeid"></param>
        /// <returns></returns>
		public DataRow SelectCRM84Picture(CrmBizObjectType bizType,string typeid)
		{
            try
            {
                // Only Commodity, CommodityClass and Employee get a query; any other type leaves
                // sql null and the method returns null without touching the database.
                string sql = null;
                if (bizType==CrmBizObjectType.Commodity)
                    sql="SELECT ID,Owner AS TypeID,Content,ContentType,FileName FROM CRM_Gallery WHERE Folder=-1 AND Owner=@TypeID";
                else if(bizType==CrmBizObjectType.CommodityClass)
                    sql="SELECT ID,TypeID,Content,ContentType,FileName FROM CRM_CommodityGallery WHERE TypeID=@TypeID";
                else if (bizType == CrmBizObjectType.Employee)
                    sql = @"
                        DECLARE @Folder_ID INT;
                        SELECT @Folder_ID=ID FROM CRM_Gallery WHERE IsFolder=1 AND FileName='员工照片'
                        SELECT ID,Owner AS TypeID,Content,ContentType,FileName FROM CRM_Gallery WHERE Folder=@Folder_ID AND Owner=@TypeID
                    ";
                // Each of the three queries returns the same columns, ID, TypeID, Content,
                // ContentType and FileName, because Commodity and Employee rename Owner to TypeID,
                // so callers can read the row the same way whichever table it came from.
                if (string.IsNullOrWhiteSpace(sql))
                {
                    return null;
                }
                using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // For Employee, the folder ID is looked up by its fixed folder name among rows
                    // with IsFolder=1. If no such folder exists, @Folder_ID stays NULL,
                    // Folder=NULL matches no row, and the method returns null.
                    this.DbInstance.AddInParameter(cmd, "@TypeID", System.Data.DbType.String, typeid);
                    var dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Only the first row is returned even when several pictures match; without an
                    // ORDER BY, which row comes first is up to the database.
                    if (dt.Rows.Count>0)
                    {
                        return dt.Rows[0];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
		}

        /// <summary>
        /// 插入附件记录
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public DataTable Insert(List<AnnexInfo> list)
        {
            try
            {
                // A null or empty list returns null rather than an empty table, so callers must
                // check for null.
                if (list == null || list.Count <= 0) return null;
                var sqlBuilder = new StringBuilder(512);
                // After each INSERT, the table variable collects @@IDENTITY, the last identity
                // value made in the session. The closing SELECT then returns the new IDs as one
                // table, in list order.
                sqlBuilder.Append("declare @tmp table(ID int);");
                for (int i = 0; i < list.Count; i++)
                {
                    var info = list[i];
                    sqlBuilder.Append("INSERT INTO CRM_UploadFile(CreateDate,CreatorTypeID,CoObject,FileName,ContentType,Size,FilePath,Flag,CoObjectTypeID)VALUES(");
                    // Each row gets its own parameter names by appending its index; for two items,
                    // row 0 uses @FileName0 and row 1 uses @FileName1. FileSize and the Flag value
                    // 1 are written straight into the SQL text, not passed as parameters.
                    sqlBuilder.AppendFormat("@CreateDate{0},@CreatorTypeID{0},@CoObject{0},@FileName{0},@ContentType{0},{1},@FilePath{0},{2},@CoObjectTypeID{0});insert into @tmp (ID) " +
                    "select @@IDENTITY;",
                        i,
                        info.FileSize,
                        1);
                }
                sqlBuilder.Append("select ID from @tmp;");
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlBuilder.ToString()))
                {
                    // This loop must use the same index suffixes as the loop that built the SQL,
                    // or the names in the text would have no matching parameters.
                    for (int i = 0; i < list.Count; i++)
                    {
                        var info = list[i];
                        // UploadTime is sent as text made by string.Format without a format
                        // provider, so its form follows the current culture and the database
                        // converts it to a date.
                        DbInstance.AddInParameter(dbCommand, "@CreateDate" + i, DbType.String, string.Format("{0}", info.UploadTime));
                        DbInstance.AddInParameter(dbCommand, "@CreatorTypeID" + i, DbType.String, StringExt.ReplaceSqlInjectChar(info.CreatorTypeID));
                        DbInstance.AddInParameter(dbCommand, "@CoObject" + i, DbType.String, CrmBizObjectTypeDBMap.ToDBString(info.CoObject));
                        DbInstance.AddInParameter(dbCommand, "@FileName" + i, DbType.String, StringExt.ReplaceSqlInjectChar(info.FileName));
                        // The ContentType column is filled from info.ExtName.
                        DbInstance.AddInParameter(dbCommand, "@ContentType" + i, DbType.String, StringExt.ReplaceSqlInjectChar(info.ExtName));
                        DbInstance.AddInParameter(dbCommand, "@FilePath" + i, DbType.String, StringExt.ReplaceSqlInjectChar(info.FilePath));
                        DbInstance.AddInParameter(dbCommand, "@CoObjectTypeID" + i, DbType.String, StringExt.ReplaceSqlInjectChar(info.CoObjectTypeID));
                    }
                    // The INSERT statements return no rows, so Tables[0] is the final SELECT from
                    // @tmp, with one ID row per inserted file.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];                    
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        /// <param name="ids">附件 id 集合</param>
        /// <param name="biztype">业务对象枚举，如果提供该参数,会删除对应业务存储的附件数据</param>
        public void Delete(List<int> ids,CrmBizObjectType? biztype)
        {
            try
            {
                // The IDs are written into the SQL text as a comma list, for example [4, 9]
                // becomes "IN (4,9)". An empty list gives "IN ()", which the database rejects, and
                // that surfaces as ProgramException.
                string sql = "DELETE FROM CRM_UploadFile WHERE ID IN (" + string.Join(",", ids) + ");";
                if (biztype != null)
                {
                    // The same IDs are also removed from the gallery table for that type.
                    // Commodity and Employee both use CRM_Gallery, here with no folder filter. A
                    // null biztype or any other type deletes only from CRM_UploadFile.
                    if (biztype == CrmBizObjectType.Commodity || biztype == CrmBizObjectType.Employee)
                    {
                        sql += "DELETE dbo.CRM_Gallery WHERE ID IN(" + string.Join(",", ids) + ")";
                    }
                    else if (biztype == CrmBizObjectType.CommodityClass)
                    {
                        sql += "DELETE dbo.CRM_CommodityGallery WHERE ID IN(" + string.Join(",", ids) + ")";
                    }
                }
                
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // All statements go in one batch in a single ExecuteNonQuery call.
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
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        /// <param name="crmBizObject">业务对象类型</param>
        /// <param name="coObjectTypeID">业务对象主键ID</param>
        public void Delete(CrmBizObjectType crmBizObject, string coObjectTypeID)
        {
            try
            {
                // The first statement always clears that owner's upload records; the branches
                // below add the picture cleanup for the three types that keep pictures.
                string sql =
                "DELETE FROM CRM_UploadFile WHERE CoObject = @CoObjectType" +
                "\tAND CoObjectTypeID = @CoObjectTypeID;";
                if (crmBizObject == CrmBizObjectType.Commodity)
                {
                    // For Commodity, only gallery rows in Folder -1 are removed, the same rows
                    // SelectCRM84Picture reads for Commodity.
                    sql+="DELETE dbo.CRM_Gallery WHERE Owner=@CoObjectTypeID AND Folder=-1;";
                }
                else if(crmBizObject==CrmBizObjectType.Employee)
                {
                    // Here the folder is looked up by FileName alone, without the IsFolder=1
                    // condition used in SelectCRM84Picture. If several rows share that name,
                    // @Folder takes a value from one of them.
                    sql+=@"
                        DECLARE @Folder INT;
                        SELECT @Folder=ID FROM dbo.CRM_Gallery WHERE FileName='员工照片';
                        DELETE dbo.CRM_Gallery WHERE Owner=@CoObjectTypeID AND Folder =@Folder;
                    ";
                }
                else if (crmBizObject == CrmBizObjectType.CommodityClass)
                {
                    sql += "DELETE dbo.CRM_CommodityGallery WHERE TypeID=@CoObjectTypeID";
                }
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The type is sent through CrmBizObjectTypeDBMap.ToDBString, as it is stored,
                    // so it matches only rows whose CoObject holds that same text.
                    DbInstance.AddInParameter(cmd, "@CoObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(crmBizObject));
                    // In this overload coObjectTypeID goes through StringExt.ReplaceSqlInjectChar
                    // first; delAll passes its ID as given.
                    DbInstance.AddInParameter(cmd, "@CoObjectTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(coObjectTypeID));
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据附件主键查询附件信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectFileDetails(int id)
        {
            try
            {
                // Returns an empty table when no file has this ID.
                string sql = @"SELECT a.*,
									b.Name AS CreatorName 
								FROM 
									CRM_UploadFile a
									LEFT JOIN CRM_Employee b ON a.CreatorTypeID = b.TypeID
								WHERE
									a.ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);                    
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据附件主键查询附件信息
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public DataTable SelectFileDetails(List<int> ids)
        {
            try
            {
                // The integer IDs are formatted straight into the IN list with no parameters, for
                // example [3, 7] gives "IN (3,7)". As with Delete, an empty list makes invalid SQL
                // and ends in ProgramException.
                string sql = string.Format(@"SELECT a.*,
									            b.Name AS CreatorName 
								            FROM 
									            CRM_UploadFile a
									            LEFT JOIN CRM_Employee b ON a.CreatorTypeID = b.TypeID
								            WHERE
									            a.ID IN ({0})", string.Join(",", ids));
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

		/// <summary>
		/// 查询论坛附件列表
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
        public DataSet SelectBbsAnnexList(String id)
		{
			try
			{
				// The Bbs type text is built into the SQL as a literal. Files are matched for the
				// topic itself and for posts whose ParentTypeID is the topic, one level down only.
				string sql = @"
				    SELECT 
	                    a.*, b.Name AS CreatorName 
                    FROM 
	                    CRM_UploadFile a LEFT JOIN CRM_Employee b ON a.CreatorTypeID = b.TypeID
                    WHERE
	                    a.CoObject = '" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Bbs) + @"'
	                    AND a.CoObjectTypeID IN (Select TypeID From CRM_BBS Where TypeID=@TopicTypeId Or ParentTypeID=@TopicTypeId);
                    Select TypeID From CRM_BBS Where TypeID=@TopicTypeId Or ParentTypeID=@TopicTypeId";
				using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
				{
					DbInstance.AddInParameter(dbCommand, "@TopicTypeId", DbType.String, StringExt.ReplaceSqlInjectChar(id));						
					// The batch has two SELECTs, so the DataSet holds two tables. Tables[0] is the
					// matching files with CreatorName, and Tables[1] is the TypeIDs of the topic
					// and its direct child posts.
					return DbInstance.ExecuteDataSet(dbCommand);					
				}
			}
			catch (CrmCustomException)
			{
                throw;
			}
			catch (DbException ex)
			{
				Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message);
			}
			catch (Exception ex)
			{
				Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message);
			}
		}


        /// <summary>
        /// 复制附件
        /// </summary>
        /// <param name="objectA"></param>
        /// <param name="objectAtypeID"></param>
        /// <param name="objectB"></param>
        /// <param name="objectBTypeID"></param>
		public void Copy(CrmBizObjectType objectA,String objectAtypeID,CrmBizObjectType objectB,String objectBTypeID)           
        {
            try
            {                
                // INSERT ... SELECT copies every file row of owner A into a new row for owner B.
                // All columns are kept, including BinaryData and CoObjectStep; only CoObject and
                // CoObjectTypeID change, and the new rows get new IDs. If A has no files, nothing
                // is inserted, and each further call adds another full set of copies. Gallery
                // tables are not copied.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(
                    @"insert CRM_UploadFile(CreateDate,CreatorTypeID,CoObject,FileName,ContentType,Size,
                                                    BinaryData,FilePath,Flag,CoObjectTypeID,CoObjectStep) 
                                                select CreateDate,CreatorTypeID,@CoObjectB,FileName,ContentType,Size,
                                                    BinaryData,FilePath,Flag,@CoObjectBTypeID,CoObjectStep from CRM_UploadFile where CoObject=@CoObjectA and  CoObjectTypeID=@CoObjectATypeID"                    
                    ))
                {
                    // These parameters are named without the @ used in the SQL text. The names are
                    // passed to DbInstance.AddInParameter exactly as written.
                    DbInstance.AddInParameter(dbCommand, "CoObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                    DbInstance.AddInParameter(dbCommand, "CoObjectBTypeID", DbType.String, objectBTypeID);
                    DbInstance.AddInParameter(dbCommand, "CoObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                    DbInstance.AddInParameter(dbCommand, "CoObjectATypeID", DbType.String, objectAtypeID);                    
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
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除所有匹配附件
        /// </summary>
        /// <param name="objectA"></param>
        /// <param name="objectAtypeID"></param>
        public void delAll(CrmBizObjectType objectA, String objectAtypeID)
        {
            try
            {
                // Unlike Delete(CrmBizObjectType, string), this removes only CRM_UploadFile rows
                // and leaves any CRM_Gallery or CRM_CommodityGallery pictures for the same owner
                // in place.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(
                    "Delete from CRM_UploadFile where CoObject=@CoObjectA and  CoObjectTypeID=@CoObjectATypeID"
                    ))
                {                    
                    DbInstance.AddInParameter(dbCommand, "CoObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                    DbInstance.AddInParameter(dbCommand, "CoObjectATypeID", DbType.String, objectAtypeID);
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
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Moves one file record to another owner ID and leaves CoObject unchanged, so the new ID
        /// should belong to an object of the same type. An unknown annexId updates no rows and
        /// raises no error.
        /// </summary>
        public void UpdateCoObjectTypeID(int annexId , String cobjectID)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(
                    "Update CRM_UploadFile set CoObjectTypeID=@CoObjectTypeID where ID=@ID"
                    ))
                {
                    // cobjectID is passed as given, without StringExt.ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(dbCommand, "CoObjectTypeID", DbType.String, cobjectID);
                    DbInstance.AddInParameter(dbCommand, "ID",DbType.Int32, annexId);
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
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
	}
}
