/*
 * Reads and writes routine work records in CRM_RoutineWork, together with their detail rows in
 * CRM_RoutineWorkDetail and their assigned people in CRM_RoutineWorkPerson, all linked by the
 * parent routine's ID. Each method builds SQL text, binds values as named parameters through
 * DbInstance and runs the text as one batch, returning a DataSet, a count or nothing. The write
 * methods create or replace the child rows in the same batch as the parent, linking them through a
 * SQL variable or the given ID. Every method handles errors the same way: CrmCustomException
 * passes through, and any other failure is logged and rethrown as ProgramException.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;

using System.Data.Common;

using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Holds no fields of its own; every method opens and disposes its own command, so calls share
    /// no state and can come in any order.
    /// </summary>
    public class RoutineManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 读取例行工作列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataSet SelectRoutineSampleList(RoutineFilter filter)
        {
            // Returns a DataSet whose first table holds one page of routines with the creator's
            // employee name and whose second table holds the total match count for the keyword
            // filter.
            try
            {
                // Stays empty when there are no keywords, so every routine matches; the clause
                // begins with And so that it can follow the constant 1=1 in each WHERE.
                string whereSql = "";
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // The same clause goes into all three WHERE clauses of the batch, so a single
                    // @Keywords parameter serves the count, the short path and the paged path.
                    whereSql = "And [Subject] like @Keywords ";
                }
                //分页参数
                if (!filter.PageIndex.HasValue || filter.PageIndex.Value <= 0)
                    filter.PageIndex = 1;
                // A missing or non-positive size falls back to 30. Both defaults are assigned to
                // the filter before the offsets below are computed from them.
                if (!filter.PageSize.HasValue || filter.PageSize.Value <= 0)
                    filter.PageSize = 30;

                // {0} is the optional keyword clause, {1} is (PageIndex-1)*PageSize and {2} is
                // PageSize. Page 2 with size 30 gives {1}=30 and {2}=30. The last select returns
                // the full match count as a separate table after the rows.
                string sql = string.Format(@"
                    declare @rowcount int;
                    select @rowcount=count(ID) from CRM_RoutineWork where 1=1 {0};

                    if @rowcount<={2} begin
                        select 
                            A.*,
                            B.Name AS CreatorName
                        from 
                            CRM_RoutineWork AS A
                            Left Join CRM_Employee AS B On(A.CreatorTypeID=B.TypeID)
                        where
                            1=1 {0};
        
                    end else begin

                        declare @maxid int;	
                        select @maxid=isnull(max(ID),0) from (select top {1} ID from CRM_RoutineWork where 1=1 {0} order by ID) AS T;
    
                        select 
                            top {2} 
                            A.*,
                            B.Name AS CreatorName
                        from 
                            CRM_RoutineWork AS A
                            Left Join CRM_Employee AS B On(A.CreatorTypeID=B.TypeID)
                        where
                            1=1 {0}
                            And A.ID>@maxid;
    
                    end
                
                    select @rowcount;

                ", whereSql, (filter.PageIndex.Value - 1) * filter.PageSize.Value, filter.PageSize.Value);

                // When the match count fits in one page, the batch returns every match whatever
                // PageIndex is. Otherwise it finds the largest ID among the first
                // (PageIndex-1)*PageSize matches ordered by ID and takes PageSize rows above that
                // ID. For page 1 the offset is 0, so top 0 selects nothing, max gives NULL, isnull
                // turns it into 0 and the condition becomes A.ID>0.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // This check must mirror the one that added the clause, because the SQL text
                    // refers to @Keywords only when keywords are present. Wrapping the value in %
                    // makes it a substring match on Subject.
                    if (!string.IsNullOrWhiteSpace(filter.Keywords))
                        DbInstance.AddInParameter(dbCommand, "Keywords", DbType.String, "%" + filter.Keywords + "%");
                    // Both branches emit one row table before the final select, so the count
                    // always lands in Tables[1].
                    DataSet dataSet = DbInstance.ExecuteDataSet(dbCommand);
                    return dataSet;
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown untouched so that the general handler below does
                // not wrap them.
                throw;
            }
            catch (DbException ex)
            {
                // The full exception text is logged under a localized prefix, and the caller
                // receives a ProgramException that carries only the message.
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
        /// 读详细取例行工作
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataSet SelectRoutineDetailInfo(int id)
        {
            // Returns three tables for one routine: the main row with the creator's name, the
            // assigned people with their names, and the detail entries.
            try
            {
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
                        B.Name AS PersonName
                    from 
                        CRM_RoutineWorkPerson AS A
                        Left Join CRM_Employee AS B On(A.RoutineWorkPerson=B.TypeID)
                    where 
                        CoID=@ID;
    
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
                ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The single @ID parameter binds all three statements in the batch.
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, id);

                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    // Only the first table decides whether the routine exists, so the method
                    // returns null when no main row is found, even if child rows with that ID are
                    // present. The Left Joins keep rows whose TypeID matches no employee and leave
                    // the name null.
                    if (ds.Tables[0].Rows.Count == 0)
                        return null;

                    return ds;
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
        /// 检查例行工作名称是否已存在相同，要求新增
        /// </summary>
        /// <param name="newName"></param>
        /// <returns></returns>
        public int SelectRoutineSubject1(string newName)
        {
            try
            {
                // Counts routines whose Subject equals the given name. A result above zero means a
                // new record would repeat an existing name.
                string sql = "select count(ID) from CRM_RoutineWork where [Subject]=@Subject";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, newName);
                    // ExecuteScalar yields the single count value, and Convert turns it into an
                    // int.
                    int count = Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                    return count;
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
        /// 检查例行工作名称是否已存在相同，要求排除记录ID
        /// </summary>
        /// <param name="id"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public int SelectRoutineSubject2(int id, string newName)
        {
            try
            {
                // Runs the same check for an edit. The record's own row is excluded, so keeping
                // its current subject gives 0.
                string sql = "select count(ID) from CRM_RoutineWork where [Subject]=@Subject and ID<>@ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, id);
                    DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, newName);
                    int count = Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                    return count;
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
        /// 删除例行工作
        /// </summary>
        /// <param name="ids"></param>
        public void Delete(List<int> ids)
        {
            try
            {
                // Builds one placeholder per ID, so ids 7 and 9 become @id0,@id1 in each IN list.
                List<string> paramNames = new List<string>();
                for (int i = 0; i < ids.Count; i++)
                    paramNames.Add("@id" + i);
                // An empty list yields IN (NULL), which matches no rows, so the batch still runs
                // but deletes nothing.
                string inList = paramNames.Count > 0 ? string.Join(",", paramNames) : "NULL";

                // Person and detail rows are deleted before the routine rows they refer to, and
                // all three deletes run in one command.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(string.Format(@"
                    delete CRM_RoutineWorkPerson where CoID In ({0});
                    delete CRM_RoutineWorkDetail where RoutineID In ({0});
                    delete CRM_RoutineWork where ID In ({0});
                ", inList)))
                {
                    // These names omit the @ prefix, as every method in this class does when
                    // calling AddInParameter, and they line up by index with the placeholders.
                    for (int i = 0; i < ids.Count; i++)
                        DbInstance.AddInParameter(dbCommand, "id" + i, DbType.Int32, ids[i]);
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
        /// 新增例行工作
        /// </summary>
        /// <param name="o"></param>
        public void Insert(RoutineInfo o)
        {
            // Builds one batch that inserts the routine and stores its new identity in @NEWID,
            // then inserts each detail row and person row pointing at that ID.
            try
            {
                // Holds the names and values of the child-row parameters. Its running Count gives
                // each name a unique suffix, so the batch never declares the same parameter twice.
                List<KeyValuePair<string, object>> extraParams = new List<KeyValuePair<string, object>>();
                StringBuilder stringBuilder = new StringBuilder(512);
                stringBuilder.Append(@"
                    INSERT INTO [CRM_RoutineWork] ([Subject] ,[CreateDate] ,[CreatorTypeID]) VALUES (@Subject ,@CreateDate ,@CreatorTypeID);
                    declare @NEWID int;
                    select @NEWID=@@IDENTITY;
                ");
                //子表-详细记录
                if (o.Details != null && o.Details.Count > 0)
                {
                    foreach (RoutineDetailInfo o2 in o.Details)
                    {
                        // With two details the names run DetailSubject0, DetailBegin1, DetailEnd2
                        // and DetailData3, then DetailSubject4 through DetailData7, and a person
                        // after them gets Person8.
                        string subjectParam = "DetailSubject" + extraParams.Count;
                        extraParams.Add(new KeyValuePair<string, object>(subjectParam, o2.Subject ?? string.Empty));
                        string beginParam = "DetailBegin" + extraParams.Count;
                        // StartTime and EndTime must have values, because .Value on an empty one
                        // throws and the failure ends in the general handler. Times are sent as
                        // sortable yyyy-MM-ddTHH:mm:ss text.
                        extraParams.Add(new KeyValuePair<string, object>(beginParam, o2.StartTime.Value.ToString("s")));
                        string endParam = "DetailEnd" + extraParams.Count;
                        extraParams.Add(new KeyValuePair<string, object>(endParam, o2.EndTime.Value.ToString("s")));
                        string dataParam = "DetailData" + extraParams.Count;
                        extraParams.Add(new KeyValuePair<string, object>(dataParam, o2.Data));
                        // Type is written into the SQL as its integer value rather than as a
                        // parameter. CreatorTypeID reuses the parent's parameter, so every detail
                        // row carries the routine's creator.
                        stringBuilder.Append(string.Format(@"
                            INSERT INTO [CRM_RoutineWorkDetail]
                               ([Type] ,[BeginTime] ,[EndTime] ,[Subject] ,[CreatorTypeID] ,[DataValue] ,[RoutineID])
                            VALUES
                               ({0} ,@{1} ,@{2} ,@{3} ,@CreatorTypeID ,@{4} ,@NEWID);
                        ", (int)o2.Type, beginParam, endParam, subjectParam, dataParam));
                    }
                }
                //子表-协动人员
                if (o.RelationPersonal != null && o.RelationPersonal.Count > 0)
                {
                    foreach (RoutineRelationPersonalInfo o2 in o.RelationPersonal)
                    {
                        string personParam = "Person" + extraParams.Count;
                        // A null TypeID is stored as an empty string rather than NULL.
                        extraParams.Add(new KeyValuePair<string, object>(personParam, o2.TypeID ?? string.Empty));
                        stringBuilder.Append("INSERT INTO [CRM_RoutineWorkPerson] ([CoID] ,[RoutineWorkPerson]) VALUES (@NEWID ,@" + personParam + ");\r\n");
                    }
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(stringBuilder.ToString()))
                {
                    DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, o.Subject);
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, o.CreatorTypeID);
                    // CreateTime must have a value. It is bound with DbType.String, like every
                    // child parameter added in the loop below.
                    DbInstance.AddInParameter(dbCommand, "CreateDate", DbType.String, o.CreateTime.Value);
                    foreach (KeyValuePair<string, object> param in extraParams)
                        DbInstance.AddInParameter(dbCommand, param.Key, DbType.String, param.Value);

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
        /// 更新例行工作
        /// </summary>
        /// <param name="o"></param>
        public void Update(RoutineInfo o)
        {
            // Replaces the routine's subject and all of its child rows. The existing details and
            // people are deleted and rebuilt from the object, so a null or empty list leaves the
            // routine with none of that kind. CreateDate and the routine's own CreatorTypeID are
            // not updated.
            try
            {
                List<KeyValuePair<string, object>> extraParams = new List<KeyValuePair<string, object>>();
                StringBuilder stringBuilder = new StringBuilder(512);
                // With xact_abort on, any runtime error rolls back the whole transaction, so the
                // deletes never persist without the reinserts that follow them.
                stringBuilder.Append(@"
                    set xact_abort on;
                    begin tran;
                    update CRM_RoutineWork set [Subject]=@Subject where [ID]=@ID;
                    delete CRM_RoutineWorkDetail where [RoutineID]=@ID;--删除原有数据
                    delete CRM_RoutineWorkPerson where [CoID]=@ID;--删除原有数据
                ");
                //子表-详细记录
                if (o.Details != null && o.Details.Count > 0)
                {
                    foreach (RoutineDetailInfo o2 in o.Details)
                    {
                        // Parameter names follow the same running-count scheme as Insert, and
                        // child rows link to the existing @ID instead of a new identity.
                        string subjectParam = "DetailSubject" + extraParams.Count;
                        extraParams.Add(new KeyValuePair<string, object>(subjectParam, o2.Subject ?? string.Empty));
                        string beginParam = "DetailBegin" + extraParams.Count;
                        extraParams.Add(new KeyValuePair<string, object>(beginParam, o2.StartTime.Value.ToString("s")));
                        string endParam = "DetailEnd" + extraParams.Count;
                        extraParams.Add(new KeyValuePair<string, object>(endParam, o2.EndTime.Value.ToString("s")));
                        string dataParam = "DetailData" + extraParams.Count;
                        extraParams.Add(new KeyValuePair<string, object>(dataParam, o2.Data));
                        stringBuilder.Append(string.Format(@"
                            INSERT INTO [CRM_RoutineWorkDetail]
                               ([Type] ,[BeginTime] ,[EndTime] ,[Subject] ,[CreatorTypeID] ,[DataValue] ,[RoutineID])
                            VALUES
                               ({0} ,@{1} ,@{2} ,@{3} ,@CreatorTypeID ,@{4} ,@ID);
                        ", (int)o2.Type, beginParam, endParam, subjectParam, dataParam));
                    }
                }
                //子表-协动人员
                if (o.RelationPersonal != null && o.RelationPersonal.Count > 0)
                {
                    foreach (RoutineRelationPersonalInfo o2 in o.RelationPersonal)
                    {
                        string personParam = "Person" + extraParams.Count;
                        // As in Insert, a null TypeID becomes an empty string.
                        extraParams.Add(new KeyValuePair<string, object>(personParam, o2.TypeID ?? string.Empty));
                        stringBuilder.Append("INSERT INTO [CRM_RoutineWorkPerson] ([CoID] ,[RoutineWorkPerson]) VALUES (@ID ,@" + personParam + ");\r\n");
                    }
                }
                // The commit closes the transaction opened at the top of the batch. It must stay
                // last so that every reinsert falls inside that transaction.
                stringBuilder.Append("commit tran;\r\n");
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(stringBuilder.ToString()))
                {
                    // ID must have a value. It is the single key used by the subject update, both
                    // deletes and every child insert.
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.String, o.ID.Value);
                    DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, o.Subject);
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, o.CreatorTypeID);
                    foreach (KeyValuePair<string, object> param in extraParams)
                        DbInstance.AddInParameter(dbCommand, param.Key, DbType.String, param.Value);
                    // The update, the deletes and the inserts all run as one command.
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
