/*
 * Data access for the CRM_TaskTemplet table. One stored procedure returns a template with its
 * related lists, another returns a page of templates with an output total count, and parameterized
 * SQL inserts, updates and deletes rows. Insert writes the new identity back into info.ID and
 * SelectTempletList writes the total count into the filter, so callers read those objects after
 * the call. Cooperator and Receiver lists are stored as comma-joined Value strings. Each method
 * rethrows CrmCustomException, logs a DbException with the data-access message and any other
 * exception with the unknown-error message, and wraps both in ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using System.Data;
using ZalvoLio.Model;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 任务模板管理
    /// </summary>
    public class TaskTempletManagerDAL : CrmDalBase
    {

        /// <param name="ID">任务模板ID</param>
        public DataSet SelectTempletInfo(int ID)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_TaskTemplet"))
                {
                    // The procedure's three result sets are read by position in
                    // TaskTempletManager.GetTempletInfo.
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, ID);
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取模板列表
        /// </summary>
        public DataTable SelectTempletList(TaskTempletFilter filter, bool isAll)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_TaskTempletList"))
                {
                    // Only Keywords passes through ReplaceSqlInjectChar before binding; the other
                    // filter values are bound unchanged.
                    DbInstance.AddInParameter(dbCommand, "keywords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "templetType", DbType.String, filter.TempletType);
                    DbInstance.AddInParameter(dbCommand, "creatorTypeID", DbType.String, filter.CreatorTypeID);
                    // isAll is sent as an integer flag: true becomes 1 and false becomes 0.
                    DbInstance.AddInParameter(dbCommand, "isAll", DbType.Int32, isAll ? 1 : 0);
                    DbInstance.AddInParameter(dbCommand, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "pageSize", DbType.Int32, filter.PageSize);
                    // The output parameter is sized as four bytes via sizeof(Int32).
                    DbInstance.AddOutParameter(dbCommand, "totalCount", DbType.Int32, sizeof(Int32));
                    DataTable ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The output value can only be read after ExecuteDataSet has run the command,
                    // and it is stored on the filter rather than returned; if the procedure leaves
                    // it as DBNull, Convert.ToInt32 throws and the last catch wraps it.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "totalCount"));
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <param name="info">任务模板信息</param>
        public void Insert(TaskTempletDetailInfo info)
        {
            try
            {
                // The trailing select @@IDENTITY returns the last identity value generated in the
                // session, which ExecuteScalar reads as the new template ID.
                string safeSql = @"insert into CRM_TaskTemplet(Name,Content,Cooperator,Receiver,CreatorTypeID,CreateDate
                                                            ,TempletType,FormID,MinTask,NormalTask,SpurtTask,Subject)
                                                            values(@Name,@Content,@Cooperator,@Receiver,@CreatorTypeID,@CreateDate
                                                            ,@TempletType,@FormID,@MinTask,@NormalTask,@SpurtTask,@Subject);select @@IDENTITY;";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(safeSql))
                {
                    DbInstance.AddInParameter(dbCommand, "Name", DbType.String, info.Name.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "Content", DbType.String, info.Content.ReplaceSqlInjectChar());
                    // Each list is stored as its items' Value strings joined by commas, so items
                    // with values 3 and 7 become "3,7"; a null list stores an empty string.
                    DbInstance.AddInParameter(dbCommand, "Cooperator", DbType.String, info.Cooperator != null ? string.Join(",", info.Cooperator.Select(item => item.Value)) : "");
                    DbInstance.AddInParameter(dbCommand, "Receiver", DbType.String, info.Receiver != null ? string.Join(",", info.Receiver.Select(item => item.Value)) : "");
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, info.CreatorTypeID);
                    // CreateDate is stamped from the application server clock here and is never
                    // changed by Update.
                    DbInstance.AddInParameter(dbCommand, "CreateDate", DbType.DateTime, DateTime.Now);
                    // TempletType is stored as the enum's integer value in text form, so an enum
                    // value of 2 is written as "2".
                    DbInstance.AddInParameter(dbCommand, "TempletType", DbType.String, ((Int32)info.TempletType).ToString());
                    DbInstance.AddInParameter(dbCommand, "FormID", DbType.Int32, info.FormID);
                    // Missing MinTask, NormalTask and SpurtTask values are written as 0; MinTask
                    // is bound as Double while the other two are Int32.
                    DbInstance.AddInParameter(dbCommand, "MinTask", DbType.Double, info.MinTask.HasValue ? info.MinTask.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "NormalTask", DbType.Int32, info.NormalTask.HasValue ? info.NormalTask.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "SpurtTask", DbType.Int32, info.SpurtTask.HasValue ? info.SpurtTask.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, info.Subject);

                    // The scalar result is converted and assigned to info.ID, which
                    // TaskTempletManager.Add relies on right after this call.
                    info.ID = Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
                return;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <param name="info">任务模板信息</param>
        public void Update(TaskTempletDetailInfo info)
        {
            try
            {
                // Every editable column is overwritten, with 0 or an empty string where inputs are
                // missing; CreateDate is left out, so the original creation time is kept.
                string updateSql = @"update CRM_TaskTemplet set Name=@Name,Content=@Content,Cooperator=@Cooperator,Receiver=@Receiver
                                    ,CreatorTypeID=@CreatorTypeID,TempletType=@TempletType,FormID=@FormID,MinTask=@MinTask,NormalTask=@NormalTask,SpurtTask=@SpurtTask
                                    ,Subject=@Subject
                                    where ID=@ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(updateSql))
                {
                    DbInstance.AddInParameter(dbCommand, "Name", DbType.String, info.Name.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "Content", DbType.String, info.Content.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "Cooperator", DbType.String, info.Cooperator != null ? string.Join(",", info.Cooperator.Select(item => item.Value)) : "");
                    DbInstance.AddInParameter(dbCommand, "Receiver", DbType.String, info.Receiver != null ? string.Join(",", info.Receiver.Select(item => item.Value)) : "");
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, info.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "TempletType", DbType.String, ((Int32)info.TempletType).ToString());
                    // Parameters are bound by name, so the order of these calls need not follow
                    // the SQL; ID selects the row, and an ID that matches no row updates nothing
                    // without raising an error.
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, info.ID);
                    DbInstance.AddInParameter(dbCommand, "FormID", DbType.Int32, info.FormID);
                    DbInstance.AddInParameter(dbCommand, "MinTask", DbType.Double, info.MinTask.HasValue ? info.MinTask.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "NormalTask", DbType.Int32, info.NormalTask.HasValue ? info.NormalTask.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "SpurtTask", DbType.Int32, info.SpurtTask.HasValue ? info.SpurtTask.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "Subject", DbType.String, info.Subject);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
                return;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <param name="idList">任务模板ID集合</param>
        public void Delete(string idList)
        {
            try
            {
                // Each comma-separated entry gets its own placeholder, so "5,8,13" yields
                // in(@ID0,@ID1,@ID2) bound to "5", "8" and "13", and repeated IDs only add
                // placeholders for the same row. A null idList fails at Split and surfaces as a
                // ProgramException.
                string[] ids = idList.Split(',');
                List<string> parms = new List<string>();
                for (int i = 0; i < ids.Length; i++)
                {
                    parms.Add(string.Format("@ID{0}", i));
                }
                string safeSql = "delete from CRM_TaskTemplet where ID in(" + string.Join(",", parms) + ")";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(safeSql))
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // Values are bound as strings, leaving the conversion to the ID column
                        // type to the database; the SQL text contains only the generated
                        // placeholder names, never the input itself.
                        DbInstance.AddInParameter(dbCommand, string.Format("ID{0}", i), DbType.String, ids[i]);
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
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

    }
}
