/*
 * Runs the SQL behind background indexing. It reads pending tasks through a stored procedure,
 * picks the per-object full-search query for a task type and loads the single source row, and
 * fetches related child rows. It also deletes finished tasks and starts an incremental full-text
 * population. Each instance gets its Database from the connection string once, and every method
 * builds and disposes its own command.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.FullIndex
{
    /// <summary>
    /// 后台任务管理数据库访问处理
    /// </summary>
    internal class BehindTaskManageDAL
    {
        /// <summary>
        /// Created once in the constructor through DataFactory and shared by every query on this
        /// instance.
        /// </summary>
        Database db;
        public BehindTaskManageDAL(string con)
        {
            db = new DataFactory(con).DbInstance;
        }

        /// <summary>
        /// Calls spCRM_getTask with TaskType 2 and isAutoSync false and returns the first result
        /// table. The procedure must yield at least one result set, or Tables[0] throws.
        /// </summary>
        public DataTable SelectLastTask()
        {
            using (DbCommand cmd = db.GetStoredProcCommand("spCRM_getTask"))
            {
                db.AddInParameter(cmd, "TaskType", DbType.Int32, 2);
                db.AddInParameter(cmd, "isAutoSync", DbType.Boolean, false);

                return db.ExecuteDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// 查询出要建立索引的记录
        /// </summary>
        /// <returns></returns>
        public DataRow SelectIndexSource(BehindTaskType taskType, string objecttypeid)
        {
            string sql = "";
            // Each listed task type takes its query from the matching DAL. Any other value falls
            // to default, leaves sql empty and makes the method return null without touching the
            // database.
            switch (taskType)
            {
                case BehindTaskType.Interunit:
                    sql = InterunitDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.Linkman:
                    sql = LinkmanDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.BBsTopic:
                    sql = BBsTopicDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.Activity:
                    sql = ActivityDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.Fee:
                    sql = FeeDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.Price:
                    sql = PriceDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.Contract:
                    sql = ContractDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.Service:
                    sql = ServiceDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.SalesTask:
                    sql = SalesTaskDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.SalesRegister:
                    sql = SalesRegisterDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.MyTask:
                    sql = MyTaskDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.Schedule:
                    sql = ScheduleDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.WorkFlow:
                    sql = WorkFlowDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.Meet:
                    sql = MeetDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.CarUse:
                    sql = CarUseDAL.GetFullSearchSql();
                    break;
                case BehindTaskType.OfficeOut:
                    sql = OfficeOutDAl.GetFullSearchSql();
                    break;
                case BehindTaskType.OfficeIn:
                    sql = OfficeInDAL.GetFullSearchSql();
                    break;
                default:
                    sql = "";
                    break;
            }
            if (!string.IsNullOrWhiteSpace(sql))
            {
                using (DbCommand cmd = db.GetSqlStringCommand(sql))
                {
                    // Every chosen query receives the task's object id as the @TypeID parameter.
                    db.AddInParameter(cmd, "@TypeID", DbType.String, objecttypeid);

                    DataTable dt = db.ExecuteDataSet(cmd).Tables[0];
                    // Only the first row is used. An empty result yields null, which ProcessTask
                    // treats as a missing source record.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获的主题的回复
        /// </summary>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public DataTable GetReplayList(String TypeID)
        {
            // Loads the child rows for the object whose id is TypeID, using BBsTopicDAL's reply
            // query. ProcessTask calls this for both BBS topics and services.
            string sql = BBsTopicDAL.GetReplyFullSearchSql();
            using (DbCommand cmd = db.GetSqlStringCommand(sql))
            {
                db.AddInParameter(cmd, "@TypeID", DbType.String, TypeID);
                return db.ExecuteDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// 获取服务的   处理意见
        /// </summary>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public DataTable GetServiceProcessList(string TypeID)
        {
            // Follows the same pattern as GetReplayList, but uses ServiceDAL's processing-opinion
            // query.
            string sql = ServiceDAL.GetProcessFullSearchSql();
            using (DbCommand cmd = db.GetSqlStringCommand(sql))
            {
                db.AddInParameter(cmd, "@TypeID", DbType.String, TypeID);
                return db.ExecuteDataSet(cmd).Tables[0];
            }
        }

        public void DelTask(int taskid)
        {
            // The int id is formatted straight into the statement, so only the row whose TaskID
            // equals it is removed. An absent id affects nothing and raises no error.
            db.ExecuteNonQuery(CommandType.Text, string.Format("DELETE CRM_DispatchTask WHERE TaskID={0}", taskid));
        }

        public void IncrementalUpdate()
        {
            // sp_fulltext_table with start_incremental asks SQL Server to begin an incremental
            // population of the full-text index on CRM_FullIndexTables. The cached total table is
            // then emptied, but only when it exists as a user table, so a database without it does
            // not fail on the TRUNCATE.
            var sql = @"exec sp_fulltext_table 'CRM_FullIndexTables','start_incremental'
                IF  EXISTS ( SELECT 1 FROM syscolumns WHERE   id = OBJECT_ID(N'dbo.[CRM_FullIndexTablesSearchResultTotal]')  AND OBJECTPROPERTY(id, N'IsUserTable') = 1 )  
                    truncate table CRM_FullIndexTablesSearchResultTotal

            ";
            using (var cmd = db.GetSqlStringCommand(sql))
            {
                db.ExecuteNonQuery(cmd);
            }
        }
    }
}
