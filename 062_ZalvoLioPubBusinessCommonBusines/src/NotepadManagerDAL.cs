/*
 * Reads and writes notepad records in the CRM_Notepaper table through DbInstance, returning
 * DataTables or a DataRow for reads and nothing or a new ID for writes. Most methods build a
 * parameterised SQL text command inside a using block, bind values with AddInParameter and execute
 * it. The paged list instead calls the stored procedure spCRM_NotepadList and reads an output
 * record count after the result set. Delete and UpdateImportant splice integer IDs into an IN list
 * in the SQL text. Every method shares one error path: CrmCustomException passes through
 * unchanged, while DbException and any other exception are logged with a localized message and
 * rethrown as ProgramException carrying only the original message.
 */
using System;

using System.Data;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;


using ZalvoLio.Model;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// Has no fields of its own: each method creates and disposes its own command, so no call
    /// depends on another having run first.
    /// </summary>
    public class NotepadManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 根据创建人ID获取未完成的记事本列表
        /// </summary>
        public DataTable SelectNotCompletedList(string creatorTypeId)
        {

            // The inner JOIN leaves out any note whose creator has no crm_employee row, unlike the
            // LEFT JOINs in the other reads; only notes with object 'Common' and isDone = 0 come
            // back, newest first.
            try
            {
                // 表达式定义
                string sqlStr = @"SELECT  a.* ,
                                        b.name as CreateorName
                                FROM    CRM_Notepaper a
                                        JOIN crm_employee b ON a.creatorTypeId = b.typeId
                                                               where a.object='Common' and a.creatorTypeId = @CreatorTypeId
                                                               AND a.isDone = 0 order by a.createdate desc";
                using (DbCommand SelectCmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // 参数赋值
                    DbInstance.AddInParameter(SelectCmd, "@CreatorTypeId", DbType.String, creatorTypeId);

                    // Tables[0] is the single SELECT's result, which is empty rather than missing
                    // when nothing matches.
                    return DbInstance.ExecuteDataSet(SelectCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // This branch comes before the Exception branch so domain errors keep their type
                // instead of being logged and wrapped; throw; keeps the original stack trace.
                throw;
            }
            catch (DbException DBExc)
            {
                // Logs the localized data-access message together with the full exception, then
                // wraps only the message, so callers see a ProgramException and not the
                // DbException type.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, DBExc));
                throw new ProgramException(DBExc.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 记事本列表
        /// </summary>
        public DataTable SelectNotepadList(string currenttypeid, string keywords, int indexpage, int size, out int total)
        {
            try
            {
                using (DbCommand SelectCmd = DbInstance.GetStoredProcCommand("spCRM_NotepadList"))
                {
                    DbInstance.AddInParameter(SelectCmd, "@CreatorTypeID", DbType.String, currenttypeid);
                    DbInstance.AddInParameter(SelectCmd, "keywords", DbType.String, keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(SelectCmd, "pageIndex", DbType.Int32, indexpage);
                    DbInstance.AddInParameter(SelectCmd, "pagesize", DbType.Int32, size);
                    DbInstance.AddOutParameter(SelectCmd, "@recordcount", DbType.Int32, 4);

                    // Output parameter values are only filled in once the result set has been
                    // consumed, which is why total is read after ExecuteDataSet.
                    DataTable Tab = DbInstance.ExecuteDataSet(SelectCmd).Tables[0];//获取数据源
                    // total is taken from @recordcount only when this page has rows. An empty page
                    // reports 0 even if other pages hold records: for example, a pageIndex beyond
                    // the last page gives a table with 0 rows and total = 0.
                    if (Tab != null && Tab.Rows.Count > 0)
                    {
                        total = Convert.ToInt32(DbInstance.GetParameterValue(SelectCmd, "@recordcount"));
                    }
                    else
                    {
                        total = 0;
                    }
                    return Tab;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException DBExc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, DBExc));
                throw new ProgramException(DBExc.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据对象ID、对象类型获取记事本列表
        /// </summary>
        public DataTable SelectCoList(CrmBizObjectType mainObject, string mainObjectTypeId)
        {
            // Lists every note attached to one business object, completed or not, newest first;
            // the LEFT JOIN keeps notes whose creator has no employee row, with CreateorName set
            // to DBNull.
            try
            {
                // 表达式定义
                string sqlStr = @"SELECT a.*,
                                    b.Name AS CreateorName 
                             FROM CRM_Notepaper AS a
                             LEFT JOIN dbo.CRM_Employee AS b ON a.CreatorTypeID=b.TypeID 
                             WHERE Object=@Object AND ObjectTypeID=@ObjectTypeID ORDER BY a.CreateDate DESC";
                // CrmBizObjectTypeDBMap.ToDBString turns the enum into the text stored in the
                // Object column, the same mapping Insert uses, so notes written by Insert are
                // matched here.
                using (DbCommand SelectCmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // 参数赋值
                    DbInstance.AddInParameter(SelectCmd, "@Object", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObject));
                    DbInstance.AddInParameter(SelectCmd, "@ObjectTypeID", DbType.String, mainObjectTypeId);

                    return DbInstance.ExecuteDataSet(SelectCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException DBExc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, DBExc));
                throw new ProgramException(DBExc.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据ID获取记事本记录
        /// </summary>
        /// <param name="id"></param>
        public DataRow SelectList(int id)
        {
            // Despite its name, returns a single row: the note with this ID, or null when the ID
            // matches nothing.
            try
            {
                // 表达式定义
                string sqlStr = @"SELECT a.*,
                                    b.Name AS CreateorName 
                             FROM CRM_Notepaper AS a
                             LEFT JOIN dbo.CRM_Employee AS b ON a.CreatorTypeID=b.TypeID 
                             WHERE a.ID=@ID";
                using (DbCommand SelectCmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // 参数赋值
                    DbInstance.AddInParameter(SelectCmd, "@ID", DbType.Int32, id);

                    DataTable Tab = DbInstance.ExecuteDataSet(SelectCmd).Tables[0];
                    return Tab.Rows.Count > 0 ? Tab.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException DBExc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, DBExc));
                throw new ProgramException(DBExc.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #region 插入一条记事本数据 int Insert(string currenttypeid, NotepadInfo o)

        /// <summary>
        /// 插入一条记事本数据
        /// </summary>
        /// <param name="o">记事本信息</param>
        /// <returns>记录ID</returns>
        public int Insert(string currenttypeid, NotepadInfo o)
        {

            // CreateDate is set by the server with GETDATE(), not by the caller, and CreatorTypeID
            // comes from currenttypeid rather than from o.
            try
            {
                // 表达式定义
                string sqlStr = @"INSERT INTO dbo.CRM_Notepaper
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
                using (DbCommand InsertCmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    // A note with no Object value is stored with a NULL Object, so the Object
                    // filters in SelectCoList and SelectNotCompletedList never return it.
                    DbInstance.AddInParameter(InsertCmd, "@Object", DbType.String, o.Object.HasValue ? CrmBizObjectTypeDBMap.ToDBString(o.Object.Value) : null);
                    DbInstance.AddInParameter(InsertCmd, "@ObjectTypeID", DbType.String, o.ObjectTypeID);
                    DbInstance.AddInParameter(InsertCmd, "@CreatorTypeID", DbType.String, currenttypeid);
                    DbInstance.AddInParameter(InsertCmd, "@Content", DbType.String, o.Content);
                    // The bool is stored as the int 1 or 0, the same encoding UpdateImportant
                    // writes.
                    DbInstance.AddInParameter(InsertCmd, "important", DbType.Int32, o.Important ? 1 : 0);
                    // An IsDone with no value is stored as false, so a new note counts as not
                    // completed.
                    DbInstance.AddInParameter(InsertCmd, "@isDone", DbType.Boolean, o.IsDone.HasValue ? o.IsDone.Value : false);
                    // The SQL's SET @ID = @@IDENTITY puts the identity value just generated into
                    // this output parameter, and it is read back after ExecuteNonQuery as the
                    // return value.
                    DbInstance.AddOutParameter(InsertCmd, "@ID", DbType.Int32, 14);
                    DbInstance.ExecuteNonQuery(InsertCmd);
                    return Convert.ToInt32(DbInstance.GetParameterValue(InsertCmd, "@ID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException DBExc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, DBExc));
                throw new ProgramException(DBExc.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        #endregion

        /// <summary>
        ///更新记事本
        /// </summary>
        /// <param name="Backlog"></param>
        public void Update(NotepadInfo Backlog)
        {
            // Overwrites only Content and isDone for the row with Backlog.ID; Object,
            // ObjectTypeID, important and CreateDate stay as they were. Unlike Insert, IsDone is
            // bound as is, with no false default. An ID that matches no row changes nothing and
            // raises no error.
            try
            {
                string sqlStr = @"UPDATE dbo.CRM_Notepaper
                            SET Content=@Content,isDone=@isDone
                            WHERE ID=@ID;";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "@Content", DbType.String, Backlog.Content);
                    DbInstance.AddInParameter(cmd, "@isDone", DbType.Boolean, Backlog.IsDone);
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, Backlog.ID);
                    DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException DBExc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, DBExc));
                throw new ProgramException(DBExc.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        ///更新记事本关联对象
        /// </summary>
        /// <param name="id"></param>
        /// <param name="objectID"></param>
        public void Update(int id, string objectID)
        {

            // Moves a note to another object ID by rewriting ObjectTypeID only. The Object column
            // is left untouched, so SelectCoList finds the note under the new ID only for the
            // object type it already had.
            try
            {
                // 表达式定义
                string sqlStr = @"UPDATE CRM_Notepaper
                                    SET ObjectTypeID=@ObjectTypeID
                                WHERE ID = @ID";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(command, "@ObjectTypeID", DbType.String, objectID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(command, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException DBExc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, DBExc));
                throw new ProgramException(DBExc.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 删除多条范围数据 void Delete(params int[] ids)
        /// <summary>
        /// 根据范围删除数据
        /// </summary>
        /// <param name="ids">ID</param>
        public void Delete(params int[] ids)
        {

            // The integer IDs are joined with commas straight into the SQL text: ids {3, 7} gives
            // DELETE dbo.CRM_Notepaper WHERE ID IN(3,7). With no ids the text becomes IN(), which
            // SQL Server does not accept, so the call ends as a ProgramException.
            try
            {
                DbInstance.ExecuteNonQuery(CommandType.Text, String.Format("DELETE dbo.CRM_Notepaper WHERE ID IN({0})", String.Join<int>(",", ids)));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException DBExc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, DBExc));
                throw new ProgramException(DBExc.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// 标记为已完成状态
        /// </summary>
        /// <param name="id"></param>
        public void SetComplate(int id)
        {
            // Sets isDone to 1 for one note and leaves Content alone, a narrower alternative to
            // Update(NotepadInfo). An ID that matches nothing changes no rows and raises no error.
            try
            {
                string sqlStr = @"UPDATE dbo.CRM_Notepaper 
                            SET isDone=1
                            WHERE ID=@ID;";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException DBExc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, DBExc));
                throw new ProgramException(DBExc.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 将选中记录设置为重要或者取消重要标记
        /// </summary>
        /// <param name="important"></param>
        /// <param name="ids"></param>
        public void UpdateImportant(bool important, params int[] ids)
        {
            // Uses the same comma-joined IN list as Delete, and only the flag goes through a
            // parameter: important = true with ids {2, 5} sets important = 1 where ID IN(2,5). An
            // empty ids array gives IN() here as well.
            try
            {
                string sqlStr = String.Format(@"UPDATE dbo.CRM_Notepaper SET important=@important
WHERE ID IN({0});", String.Join<int>(",", ids));
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStr))
                {

                    DbInstance.AddInParameter(cmd, "@important", DbType.Int32, important ? 1 : 0);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException DBExc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, DBExc));
                throw new ProgramException(DBExc.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
