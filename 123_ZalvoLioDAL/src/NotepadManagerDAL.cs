/*
 * Reads and writes rows of the CRM_Notepaper table, in which each note has content, an important
 * flag, a done flag, a creator and an Object/ObjectTypeID pair that attaches it to a business
 * object or marks it 'Common'. The query methods return ADO.NET DataTables or a single DataRow,
 * joined to CRM_Employee for the creator's name, and the write methods issue single UPDATE, INSERT
 * or DELETE statements. Every method follows the same error pattern: CrmCustomException passes
 * through unchanged, while a DbException or any other exception is logged and rethrown as
 * ProgramException with code -1.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Web;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Db;
using ZalvoLio.Model;
using UILang = ZalvoLio.Common.Resources.UILang;


namespace ZalvoLio.DAL
{
	/// <summary>
	/// DbInstance, CurrentUserInfo and Logger are not declared in this class. Methods that stamp or
	/// filter by the creator take it from CurrentUserInfo.TypeID rather than from their arguments.
	/// </summary>
	public class NotepadManagerDAL : CrmDalBase
	{
        /// <summary>
        /// Returns the open 'Common' notes of the creator passed in, newest first. Because it uses
        /// an inner JOIN, a note whose creator has no CRM_Employee row is left out, whereas the
        /// other queries use LEFT JOIN and keep such notes with a null CreateorName.
        /// </summary>
        public DataTable SelectNotCompletedList(string creatorTypeId)
        {
            try
            {
                string cmdText =
                        @"SELECT  a.* ,
                                        b.name as CreateorName
                                FROM    CRM_Notepaper a
                                        JOIN crm_employee b ON a.creatorTypeId = b.typeId
                                                               where a.object='Common' and a.creatorTypeId = @CreatorTypeId
                                                               AND a.isDone = 0 order by a.createdate desc";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "@CreatorTypeId", DbType.String, creatorTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) // 客户拦截异常
            {
                throw;
            }
            catch (DbException dbEx)
            {
                // The full exception text follows the localized prefix, but the caller gets only
                // the message inside ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        
        /// <summary>
        /// Lists the current user's 'Common' notes, newest first, optionally narrowed to content
        /// containing the keywords.
        /// </summary>
        public DataTable SelectNotepadList(string keywords)
		{
			try
			{
                // The keyword clause is inserted only for non-blank keywords, so null, empty or
                // whitespace input returns every note. With "memo", Content is matched against
                // '%memo%', a substring anywhere in the text.
                string cmdText = string.Format(@"SELECT  a.* ,
                                        b.Name AS CreateorName
                                FROM    dbo.CRM_Notepaper AS a
                                        LEFT JOIN dbo.CRM_Employee AS b ON a.CreatorTypeID = b.TypeID
                                WHERE a.CreatorTypeID=@CreatorTypeID and [Object]='Common' {0} ORDER BY a.CreateDate DESC;",!string.IsNullOrWhiteSpace(keywords)?"AND a.Content LIKE '%' + @Keywords + '%'":string.Empty);
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // Uses the same test as the clause above, so the @Keywords parameter exists
                    // exactly when the SQL refers to it.
                    if (!string.IsNullOrWhiteSpace(keywords))
                        DbInstance.AddInParameter(cmd, "@Keywords", DbType.String, keywords);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
			}
			catch (CrmCustomException) // 客户拦截异常
			{
				throw;
			}
			catch (DbException dbEx)
			{
				Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
				throw new ProgramException(dbEx.Message, null, -1);
			}
			catch (Exception ex)
			{
				Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}

        /// <summary>
        /// Returns every note attached to one business object, from any creator, newest first. The
        /// object kind is stored in its ToDBString form, and mainObjectTypeId identifies the
        /// instance.
        /// </summary>
        public DataTable SelectCoList(CrmBizObjectType mainObject, string mainObjectTypeId)
        {
            try
            {
                string cmdText = @"SELECT a.*,
                                    b.Name AS CreateorName 
                             FROM CRM_Notepaper AS a
                             LEFT JOIN dbo.CRM_Employee AS b ON a.CreatorTypeID=b.TypeID 
                             WHERE Object=@Object AND ObjectTypeID=@ObjectTypeID ORDER BY a.CreateDate DESC";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "@Object", DbType.String, mainObject.ToDBString());
                    DbInstance.AddInParameter(cmd, "@ObjectTypeID", DbType.String, mainObjectTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) // 客户拦截异常
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        
        /// <summary>
        /// Fetches one note by ID with its creator's name.
        /// </summary>
        public DataRow SelectList(int id)
		{
			try
			{
			    string cmdText = @"SELECT a.*,
                                    b.Name AS CreateorName 
                             FROM CRM_Notepaper AS a
                             LEFT JOIN dbo.CRM_Employee AS b ON a.CreatorTypeID=b.TypeID 
                             WHERE a.ID=@ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, id);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // When no row matches, the result is null rather than an exception, so callers
                    // must check for it.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
			}
			catch (CrmCustomException) // 客户拦截异常
			{
				throw;
			}
			catch (DbException dbEx)
			{
				Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
				throw new ProgramException(dbEx.Message, null, -1);
			}
			catch (Exception ex)
			{
				Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}

        /// <summary>
        /// Adds a note and returns the ID that the database assigned to it, read back through an
        /// output parameter.
        /// </summary>
        public int Insert(NotepadInfo o)
        {
            try
            {
                int newID;
                // CreateDate comes from the server clock through GETDATE(), not from the object
                // passed in.
                string cmdText = @"INSERT INTO dbo.CRM_Notepaper
                                        ( Object ,
                                          ObjectTypeID ,
                                          CreatorTypeID ,
                                          CreateDate ,
                                          Content ,
                                          important ,
                                          isDone
                                        )
                                VALUES  ( @Object , -- Object - varchar(20)
                                          @ObjectTypeID , -- ObjectTypeID - varchar(30)
                                          @CreatorTypeID , -- CreatorTypeID - varchar(30)
                                          GETDATE() , -- CreateDate - datetime
                                          @Content , -- Content - varchar(8000)
                                          @important , -- important - int
                                          @isDone  -- isDone - bit
                                        )
                                SET @ID = @@IDENTITY";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    // A note with no Object value is stored with a null Object, so it matches none
                    // of the list queries, which all filter on Object.
                    DbInstance.AddInParameter(cmd, "@Object", DbType.String, o.Object.HasValue ? o.Object.Value.ToDBString() : null);
                    DbInstance.AddInParameter(cmd, "@ObjectTypeID", DbType.String, o.ObjectTypeID);
                    // The creator is always the current user, whatever the passed object holds.
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@Content", DbType.String, o.Content);
                    // The bool is stored as an int column, so true becomes 1 and false becomes 0.
                    DbInstance.AddInParameter(cmd, "important", DbType.Int32, o.Important ? 1 : 0);
                    // A null IsDone is saved as false, so new notes are open unless the caller
                    // says otherwise.
                    DbInstance.AddInParameter(cmd, "@isDone", DbType.Boolean, o.IsDone.HasValue ? o.IsDone.Value : false);
                    DbInstance.AddOutParameter(cmd, "@ID", DbType.Int32, 14); //输出参数
                    DbInstance.ExecuteNonQuery(cmd);
                    // The output value is read only after ExecuteNonQuery has run the batch and
                    // SET @ID has filled it.
                    newID = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@ID"));
                }
                return newID;
            }
            catch (CrmCustomException) // 客户拦截异常
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
       
        /// <summary>
        /// Changes only Content and isDone of the note with Backlog.ID, and other columns keep
        /// their values. A missing ID updates no row and raises no error, because the affected
        /// count is not checked.
        /// </summary>
        public void Update(NotepadInfo Backlog)
        {
            try
            {
                string cmdText = @"UPDATE dbo.CRM_Notepaper
                            SET Content=@Content,isDone=@isDone
                            WHERE ID=@ID;";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "@Content", DbType.String, Backlog.Content);
                    DbInstance.AddInParameter(cmd, "@isDone", DbType.Boolean, Backlog.IsDone);
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, Backlog.ID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) // 客户拦截异常
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Moves a note to another object instance by rewriting ObjectTypeID, leaving Object
        /// unchanged.
        /// </summary>
        public void Update(int id, string objectID)
        {
            try
            {
                string cmdText = @"UPDATE CRM_Notepaper
                                    SET ObjectTypeID=@ObjectTypeID
                                WHERE ID = @ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    // The new ID goes through ReplaceSqlInjectChar before it is bound, so the
                    // stored value is that method's output rather than objectID itself.
                    DbInstance.AddInParameter(cmd, "@ObjectTypeID", DbType.String, objectID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) // 客户拦截异常
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
		
		/// <summary>
		/// Deletes every note whose ID is in ids, in one statement.
		/// </summary>
		public void Delete(params int[] ids)
		{
			try
			{
                // The ids are ints, so the joined list holds only numbers and commas; {3, 7} gives
                // "IN(3,7)". An empty array gives "IN()", which the server rejects, and that
                // reaches the caller as a ProgramException.
                string cmdText = string.Format(@"DELETE dbo.CRM_Notepaper WHERE ID IN({0})", string.Join<int>(",", ids));

				// No parameters are bound, so the statement text is run directly without creating
				// a DbCommand.
				DbInstance.ExecuteNonQuery(CommandType.Text, cmdText);
			}
			catch (CrmCustomException) // 客户拦截异常
			{
				throw;
			}
			catch (DbException dbEx)
			{
				Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
				throw new ProgramException(dbEx.Message, null, -1);
			}
			catch (Exception ex)
			{
				Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}

        /// <summary>
        /// Marks one note done, which drops it from SelectNotCompletedList. This method has no
        /// reverse, but Update(NotepadInfo) can set isDone back to false.
        /// </summary>
        public void SetComplate(int id)
        {
            try
            {
                string cmdText = @"UPDATE dbo.CRM_Notepaper 
                            SET isDone=1
                            WHERE ID=@ID;";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) // 客户拦截异常
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Sets or clears the important flag on several notes at once.
        /// </summary>
        public void UpdateImportant(bool important, params int[] ids)
        {
            try
            {
                // The IDs are inlined as in Delete, while the flag is bound as a parameter. For
                // important = true and ids {4, 9}, the text ends "WHERE ID IN(4,9);" and
                // @important is 1. An empty ids array produces "IN()" and fails the same way as in
                // Delete.
                string cmdText = string.Format(@"UPDATE dbo.CRM_Notepaper SET important=@important
WHERE ID IN({0});", string.Join<int>(",", ids));
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    // The bool maps to 1 or 0, the same encoding that Insert uses for this column.
                    DbInstance.AddInParameter(cmd, "@important", DbType.Int32, important ? 1 : 0);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) // 客户拦截异常
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
