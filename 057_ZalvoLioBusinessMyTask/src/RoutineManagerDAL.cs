/*
 * Reads, checks, deletes and writes routine-work records and their child rows (details, related
 * persons and co-employees) by running SQL batches through DbInstance. The list and detail queries
 * return DataSets with several result tables, whose order callers read by index. Insert and Update
 * each build one batch whose text holds indexed placeholders such as @SubjectDetail0; a second
 * pass over the same lists adds a value for each placeholder. Every public method uses the same
 * error handling: CrmCustomException passes through unchanged, and any other exception is logged
 * with a localized message and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using System.Data.SqlClient;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// Data-access class for the CRM_RoutineWork table and the tables keyed to a routine by
    /// RoutineID or CoID; DbInstance and Logger are used unqualified.
    /// </summary>
    public class RoutineManagerDAL:CrmDalBase
    {
        /// <summary>
        /// Returns one page of routines, newest CreateDate first, as a DataSet of two tables: the
        /// page rows with creator and editor names, then a single cell with the total row count
        /// under the same filter.
        /// </summary>
        public DataSet SelectRoutineSampleList(RoutineFilter filter)
        {
            try
            {
                // Filter fragment spliced into all three WHERE clauses, so the count, the page and
                // the skipped rows see the same subset.
                string filterSql = "";

                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filterSql = "And [Subject] like @Subject ";
                }

                // Missing, zero or negative paging values are written back into the caller's
                // filter object, so the caller sees the defaults that were used afterwards.
                if (!filter.PageIndex.HasValue || filter.PageIndex.Value <= 0)
                {
                    filter.PageIndex = 1;
                }
                if (!filter.PageSize.HasValue || filter.PageSize.Value <= 0)
                {
                    filter.PageSize = 30;
                }
                // Paging skips rows with NOT IN over the first (PageIndex-1)*PageSize IDs. For
                // example, PageIndex 3 and PageSize 30 give {1}=60 and {2}=30, so rows 61–90 in
                // CreateDate order are returned. The first statement only assigns @rowcount and
                // returns no result set, so the page rows are table 0 and the count is table 1.
                string sql = string.Format(@"

                    declare @rowcount int;
                    select @rowcount=count(ID) from CRM_RoutineWork where 1=1 {0};

                    select 
                        top {2} 
                        A.*,
                        B.Name AS CreatorName,ed.Name as EditorName
                    from 
                        CRM_RoutineWork AS A
                        Left Join CRM_Employee AS B On(A.CreatorTypeID=B.TypeID)
                        LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                    where
                        1=1 {0}
                        And A.ID not in(select top {1} ID from CRM_RoutineWork where 1=1 {0} ORDER BY CreateDate desc) ORDER BY A.CreateDate desc
                
                    select @rowcount;

                ", filterSql, (filter.PageIndex.Value - 1) * filter.PageSize.Value, filter.PageSize.Value);

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameter is added only when the fragment with @Subject was added, so
                    // the text and the parameter list match.
                    if (!string.IsNullOrWhiteSpace(filter.Keywords))
                    {
                        // Wrapping the keyword in % makes the LIKE match subjects that contain it
                        // anywhere.
                        DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, "%" + filter.Keywords + "%");
                    }

                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown untouched so their type and message reach the
                // caller.
                throw;
            }
            catch (DbException ex)
            {
                // Database errors are logged with the full exception text, then replaced by
                // ProgramException carrying only the message with code -1.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure, including a null filter, is logged under the unknown-error
                // text and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Loads one routine as a DataSet of four tables, or null when no routine has this ID.
        /// </summary>
        public DataSet SelectRoutineDetailInfo(int id)
        {
            try
            {
                // Table 0 is the routine with creator name. Table 1 is the related persons:
                // RoutineWorkRange 0, 1 and 2 resolve names from CRM_Employee, CRM_DutyTable and
                // CRM_Department, and the inner joins drop rows whose TypeID has no match. Table 2
                // is the detail rows and table 3 the co-employees with names. All four read the
                // single @ID parameter.
                string sql = @"
                    select 
                        A.*,
                        B.Name AS CreatorName
                    from 
                        CRM_RoutineWork AS A
                        Left Join CRM_Employee AS B On(A.CreatorTypeID=B.TypeID)
                    where
                        A.ID=@ID;

                    select 
                        A.RoutineWorkPerson AS PersonID,
                        A.RoutineWorkRange,
                        B.Name AS PersonName
                    from 
                        CRM_RoutineWorkPerson AS A
                        inner Join CRM_Employee AS B On(A.RoutineWorkPerson=B.TypeID)
                    where 
                        CoID=@ID and A.RoutineWorkRange=0
                    union all
                    select 
                        A.RoutineWorkPerson AS PersonID,
                        A.RoutineWorkRange,
                        B.Name AS PersonName
                    from 
                        CRM_RoutineWorkPerson AS A
                        inner Join CRM_DutyTable AS B On A.RoutineWorkPerson=B.TypeID
                    where 
                        CoID=@ID and A.RoutineWorkRange=1
                    union all
                    select 
                        A.RoutineWorkPerson AS PersonID,
                        A.RoutineWorkRange,
                        B.Name AS PersonName
                    from 
                        CRM_RoutineWorkPerson AS A
                        inner Join CRM_Department AS B On A.RoutineWorkPerson=B.TypeID
                    where 
                        CoID=@ID and A.RoutineWorkRange=2
                        

    
                    select 
                        [Type],
                        [BeginTime],
                        [EndTime],
                        [Subject],
                        [DataValue]	
                    from 
                        CRM_RoutineWorkDetail 
                    where 
                        RoutineID=@ID;

                    select a.*,b.Name as EmployeeName from CRM_RoutineCoEmployee a inner join  CRM_Employee b on b.TypeID=a.EmployeeTypeID where RoutineID=@ID
                ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, id);

                    DataSet set = DbInstance.ExecuteDataSet(dbCommand);
                    // An empty table 0 means the routine does not exist, so the child tables are
                    // not returned even if orphan rows matched.
                    if (set.Tables[0].Rows.Count == 0)
                    {
                        return null;
                    }
                    return set;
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
        /// Select the Subject
        /// </summary>
        /// <param name="newName"></param>
        /// <returns></returns>
        public int SelectRoutineSubject1(string newName)
        {
            // Counts routines whose subject equals newName exactly; a result of 0 means the name
            // is not in use. This version suits a new record, where every routine is compared.
            try
            {
                string sql = @"select count(ID) from CRM_RoutineWork where [Subject]=@Subject";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, newName);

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
        /// Select the Subject
        /// </summary>
        /// <param name="newName"></param>
        /// <returns></returns>
        public int SelectRoutineSubject2(int id, string newName)
        {
            // Like SelectRoutineSubject1, but the routine with this id is left out of the count.
            // An edit that keeps its own subject therefore gets 0 rather than 1.
            try
            {
                string sql = @"select count(ID) from CRM_RoutineWork where [Subject]=@Subject and ID<>@ID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, id);
                    DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, newName);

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
        /// 删除设置
        /// </summary>
        /// <param name="ids">需要删除的信息ID</param>
        public void Delete(List<int> ids)
        {
            // A null list throws inside the try and comes back as ProgramException; an empty list
            // returns without touching the database.
            try
            {
                if (ids.Count == 0)
                {
                    return;
                }
                // One parameter per ID keeps values out of the SQL text. For example, ids [5, 9]
                // give "@id0,@id1", and the loop below binds id0=5 and id1=9. Duplicate IDs only
                // repeat a value inside IN.
                string idList = string.Join(",", ids.Select((id, i) => "@id" + i));
                // Child tables are cleared before CRM_RoutineWork, so no detail, person or
                // co-employee row is left pointing at a removed routine. All four statements run
                // as one command.
                string sql = string.Format(@"
                    delete CRM_RoutineCoEmployee where RoutineID In ({0});
                    delete CRM_RoutineWorkPerson where CoID In ({0});
                    delete CRM_RoutineWorkDetail where RoutineID In ({0});
                    delete CRM_RoutineWork where ID In ({0});
                ", idList);

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    for (int i = 0; i < ids.Count; i++)
                    {
                        DbInstance.AddInParameter(dbCommand, "id" + i, DbType.Int32, ids[i]);
                    }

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

        public void Insert(RoutineInfo o)
        {
            try
            {
                StringBuilder sql = new StringBuilder(512);

                // ModifyDate comes from the server clock, while CreateDate comes from the caller's
                // value.
                sql.Append(@"
                    INSERT INTO [CRM_RoutineWork] ([Subject] ,[CreateDate] ,[CreatorTypeID],ModifyDate) VALUES (@Subject ,@CreateDate ,@CreatorTypeID,GETDATE());
                    declare @NEWID int;
                    select @NEWID=@@IDENTITY;
                ");

                //添加具体时关联
                if (o.Details != null && o.Details.Count > 0)
                {
                    for (int k = 0; k < o.Details.Count; k++)
                    {
                        RoutineDetailInfo r = o.Details[k];
                        // Type and the start and end times are formatted into the SQL text as
                        // literals, while subject and data go in as indexed parameters. StartTime
                        // and EndTime must have values, or .Value throws. The times are written in
                        // the ISO 8601 sortable form, which the database reads the same way under
                        // any culture.
                        sql.Append(string.Format(@"
                            INSERT INTO [CRM_RoutineWorkDetail]
                               ([Type] ,[BeginTime] ,[EndTime] ,[Subject] ,[CreatorTypeID] ,[DataValue] ,[RoutineID])
                            VALUES
                               ({0} ,'{1}' ,'{2}' ,{3} ,@CreatorTypeID ,{4} ,@NEWID);
                        ", (int)r.Type, r.StartTime.Value.ToString("s"), r.EndTime.Value.ToString("s"), string.Format("@SubjectDetail{0}", k), string.Format("@DataValue{0}", k)));
                    }
                }

                //添加设定时关联
                if (o.RelationPersonal != null && o.RelationPersonal.Count > 0)
                {
                    for (int i = 0; i < o.RelationPersonal.Count; i++)
                    {
                        RoutineRelationPersonalInfo r = o.RelationPersonal[i];
                        // Range is cast to its integer value and written as a quoted literal. The
                        // person's TypeID travels as @RoutineWorkPerson{i}, whose index must match
                        // the binding loop below.
                        sql.Append(string.Format("INSERT INTO [CRM_RoutineWorkPerson] ([CoID] ,[RoutineWorkPerson],[RoutineWorkRange]) VALUES (@NEWID ,{0},'{1}');\r\n", string.Format("@RoutineWorkPerson{0}", i), (int)r.Range));
                    }
                }

                //add co-employee info
                if (o.ReceiverList != null && o.ReceiverList.Count > 0)
                {
                    for (int i = 0; i < o.ReceiverList.Count; i++)
                    {
                        // Each receiver row gets the integer of ActionCoEmployeeType.Receiver as
                        // its Style, so all co-employees written here share that one style.
                        sql.Append(string.Format("INSERT INTO [CRM_RoutineCoEmployee] ([RoutineID] ,[Style],[EmployeeTypeID]) VALUES (@NEWID ,'{0}',{1});\r\n", (int)ActionCoEmployeeType.Receiver, string.Format("@EmployeeTypeID{0}", i)));
                    }
                }

                // The binding loops below repeat the same null and count checks and the same
                // indexes as the text loops above. If one side is changed without the other, a
                // placeholder in the text will have no value.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, o.Subject);
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, o.CreatorTypeID);
                    // CreateDate is bound as DbType.String from the DateTime value, and the
                    // database converts it on insert.
                    DbInstance.AddInParameter(dbCommand, "CreateDate", DbType.String, o.CreateTime.Value);

                    if (o.Details != null && o.Details.Count > 0)
                    {
                        //添加具体相关
                        for (int i = 0; i < o.Details.Count; i++)
                        {
                            // The detail subject goes through ReplaceSqlInjectChar before binding.
                            // A null detail Subject throws here, while a null Data is stored as
                            // DBNull.
                            DbInstance.AddInParameter(dbCommand, string.Format("SubjectDetail{0}", i), DbType.String, o.Details[i].Subject.ReplaceSqlInjectChar());
                            DbInstance.AddInParameter(dbCommand, string.Format("DataValue{0}", i), DbType.String, (object)o.Details[i].Data ?? DBNull.Value);
                        }
                    }
                    if (o.RelationPersonal != null && o.RelationPersonal.Count > 0)
                    {
                        //添加设定相关
                        for (int i = 0; i < o.RelationPersonal.Count; i++)
                        {
                            DbInstance.AddInParameter(dbCommand, string.Format("RoutineWorkPerson{0}", i), DbType.String, o.RelationPersonal[i].TypeID);
                        }
                    }
                    //add co employee info
                    if (o.ReceiverList != null && o.ReceiverList.Count > 0)
                    {
                        //添加设定相关
                        for (int i = 0; i < o.ReceiverList.Count; i++)
                        {
                            DbInstance.AddInParameter(dbCommand, string.Format("EmployeeTypeID{0}", i), DbType.String, o.ReceiverList[i].TypeID);
                        }
                    }

                    // The whole batch runs in one ExecuteNonQuery call.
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
        /// Replaces a routine's subject and all its child rows inside one transaction. userTyepId
        /// is recorded as the editor. CreateDate and CreatorTypeID on the main row are left as they
        /// were, and o.ID must have a value.
        /// </summary>
        public void Update(string userTyepId, RoutineInfo o)
        {
            try
            {
                StringBuilder sql = new StringBuilder(512);
                // With xact_abort on, a runtime error in any statement rolls back the whole
                // transaction, so the delete-then-reinsert never leaves a routine with only part
                // of its children. Existing children are deleted and rebuilt from o, so empty or
                // null lists leave the routine with none.
                sql.Append(@"
                    set xact_abort on;
                    begin tran;
                    update CRM_RoutineWork set [Subject]=@Subject,EditorTypeID = @EditorTypeID,ModifyDate = getdate() where [ID]=@ID;
                    delete CRM_RoutineWorkDetail where [RoutineID]=@ID;--删除原有数据
                    delete CRM_RoutineWorkPerson where [CoID]=@ID;--删除原有数据
                    delete CRM_RoutineCoEmployee where [RoutineID]=@ID;
                ");

                //添加具体时关联
                if (o.Details != null && o.Details.Count > 0)
                {
                    for (int k = 0; k < o.Details.Count; k++)
                    {
                        RoutineDetailInfo r = o.Details[k];
                        // Same literal-and-placeholder layout as in Insert, but each row points at
                        // the existing @ID instead of a new key.
                        sql.Append(string.Format(@"
                            INSERT INTO [CRM_RoutineWorkDetail]
                               ([Type] ,[BeginTime] ,[EndTime] ,[Subject] ,[CreatorTypeID] ,[DataValue] ,[RoutineID])
                            VALUES
                               ({0} ,'{1}' ,'{2}' ,{3} ,@CreatorTypeID ,{4} ,@ID);
                        ", (int)r.Type, r.StartTime.Value.ToString("s"), r.EndTime.Value.ToString("s"), string.Format("@SubjectDetail{0}", k), string.Format("@DataValue{0}", k)));



                    }
                }

                //添加设定时关联
                if (o.RelationPersonal != null && o.RelationPersonal.Count > 0)
                {
                    for (int i = 0; i < o.RelationPersonal.Count; i++)
                    {
                        RoutineRelationPersonalInfo r = o.RelationPersonal[i];
                        sql.Append(string.Format("INSERT INTO [CRM_RoutineWorkPerson] ([CoID] ,[RoutineWorkPerson],[RoutineWorkRange]) VALUES (@ID ,{0},'{1}');\r\n", string.Format("@RoutineWorkPerson{0}", i), (int)r.Range));
                    }
                }

                //add co-employee info
                if (o.ReceiverList != null && o.ReceiverList.Count > 0)
                {
                    for (int i = 0; i < o.ReceiverList.Count; i++)
                    {
                        sql.Append(string.Format("INSERT INTO [CRM_RoutineCoEmployee] ([RoutineID] ,[Style],[EmployeeTypeID]) VALUES (@ID ,'{0}',{1});\r\n", (int)ActionCoEmployeeType.Receiver, string.Format("@EmployeeTypeID{0}", i)));
                    }
                }
                // The commit must be appended after every child INSERT, or the statements added
                // later would fall outside the transaction.
                sql.Append("commit tran;\r\n");
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    // ID is bound as a string from the integer and converted by the database when
                    // compared with the [ID] column.
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.String, o.ID.Value);
                    DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, o.Subject);
                    // Detail rows take o.CreatorTypeID, not the editor, as their creator, matching
                    // what Insert stores.
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, o.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "EditorTypeID", DbType.String, userTyepId);

                    if (o.Details != null && o.Details.Count > 0)
                    {
                        //添加具体相关
                        for (int i = 0; i < o.Details.Count; i++)
                        {
                            // Binding here must mirror the text loops above, index for index, just
                            // as in Insert.
                            DbInstance.AddInParameter(dbCommand, string.Format("SubjectDetail{0}", i), DbType.String, o.Details[i].Subject.ReplaceSqlInjectChar());
                            DbInstance.AddInParameter(dbCommand, string.Format("DataValue{0}", i), DbType.String, (object)o.Details[i].Data ?? DBNull.Value);
                        }
                    }
                    if (o.RelationPersonal != null && o.RelationPersonal.Count > 0)
                    {
                        //添加设定相关
                        for (int i = 0; i < o.RelationPersonal.Count; i++)
                        {
                            DbInstance.AddInParameter(dbCommand, string.Format("RoutineWorkPerson{0}", i), DbType.String, o.RelationPersonal[i].TypeID);
                        }
                    }

                    //add co employee info
                    if (o.ReceiverList != null && o.ReceiverList.Count > 0)
                    {
                        //添加设定相关
                        for (int i = 0; i < o.ReceiverList.Count; i++)
                        {
                            DbInstance.AddInParameter(dbCommand, string.Format("EmployeeTypeID{0}", i), DbType.String, o.ReceiverList[i].TypeID);
                        }
                    }

                    // Commit or rollback happens inside the batch; this call only sends it and
                    // reports failures through the catch blocks below.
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
