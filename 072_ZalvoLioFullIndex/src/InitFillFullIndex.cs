/*
 * Rebuilds the full-text search table CRM_FullIndexTables from existing CRM data.
 * FillFullindexData first empties the table and drops its three nonclustered indexes on the
 * caller's thread, then FillData runs one attached child task per business-object DAL so that all
 * of them fill the table concurrently. When every child has finished, a success continuation
 * starts a full-text population, recreates the indexes and marks the first build as done. A fault
 * continuation gathers the child errors instead. Either way, the outcome reaches the caller only
 * through the callback, carrying the task ID and serviceCallBack.
 */
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.Service.Logging;
using System;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data.Common;
using ZalvoLio.Model;
using System.Threading.Tasks;
using ZalvoLio.Common;

namespace ZalvoLio.FullIndex
{
    /// <summary>
    ///填充全文索引的初始化数据
    /// </summary>
    public class InitFillFullIndex
    {
        /// <summary>
        /// 数据库链接字符串
        /// </summary>
        string m_constr;

        /// <summary>
        /// Only the connection string is kept. Each private method below builds its own SqlDatabase
        /// from it, and each DAL child task is given the same string.
        /// </summary>
        public InitFillFullIndex(string constr)
        {
            m_constr = constr;
        }

        /// <summary>
        /// 初始化在全文索引表中导入系统已有数据
        /// </summary>
        public void FillFullindexData(int ID, Action<DataHandResult> callback, Action serviceCallBack)
        {
            // Clearing is synchronous and comes before any fill task exists, so the bulk inserts
            // land in an empty table that has none of the three secondary indexes to maintain.
            try
            {
                //先清除对应的全文索引表
                ClearIndexTable();
            }
            catch (Exception e)
            {
                //异常信息
                if (callback != null)
                {
                    // The error is reported through the callback. The fill below is skipped after
                    // this.
                    callback(new DataHandResult() { isOk = false, ErrMsg = e.Message, TaskID = ID, callBack = serviceCallBack });
                }
                // Returning here also skips CreateIndex and UpdateInitState, so the dropped
                // indexes stay dropped and FirstBuildFullIndexState keeps whatever value it had.
                return;
            }
            //全文索引表数据填充
            FillData(ID, callback, serviceCallBack);
        }

        /// <summary>
        /// 清空全文索引表，并删除其上的索引
        /// </summary> 
        private void ClearIndexTable()
        {
            // Each index is dropped only when sysindexes has a row with that name. The script
            // therefore does not fail on a table whose indexes are already gone, such as after an
            // earlier run that stopped before CreateIndex.
            SqlDatabase db = new SqlDatabase(m_constr);
            using (DbCommand dbCmd = db.GetSqlStringCommand(@"

                truncate table CRM_FullIndexTables;

                if exists(select 1 from sysindexes where name='CobjectTypeInfo_CRM_FullIndexTables')
                    drop index CRM_FullIndexTables.CobjectTypeInfo_CRM_FullIndexTables

                if exists(select 1 from sysindexes where name='IX_CRM_CRM_FullIndexTablesStyleTypeID')
                    drop index CRM_FullIndexTables.IX_CRM_CRM_FullIndexTablesStyleTypeID


                if exists(select 1 from sysindexes where name='IX_CRM_FullIndexTables_CobjectCreateTime')
                    drop index CRM_FullIndexTables.IX_CRM_FullIndexTables_CobjectCreateTime


            "))
            {
                db.ExecuteNonQuery(dbCmd);
            }
        }

        /// <summary>
        /// 创建索引
        /// </summary>
        private void CreateIndex()
        {
            // Called only after every fill child has finished. The "if not exists" guards let it
            // run again without error when some of the indexes already exist.
            SqlDatabase db = new SqlDatabase(m_constr);
            using (DbCommand dbCmd = db.GetSqlStringCommand(@"
                if not exists(select 1 from sysindexes where name='CobjectTypeInfo_CRM_FullIndexTables')
	            CREATE NONCLUSTERED INDEX CobjectTypeInfo_CRM_FullIndexTables ON dbo.CRM_FullIndexTables
	            (
	                CobjectType,CobjectId
	            ) ON [PRIMARY]

                if not exists(select 1 from sysindexes where name='IX_CRM_CRM_FullIndexTablesStyleTypeID')
	            CREATE NONCLUSTERED INDEX IX_CRM_CRM_FullIndexTablesStyleTypeID ON dbo.CRM_FullIndexTables
	            (
	               StyleTypeID
	            ) ON [PRIMARY]

                if not exists(select 1 from sysindexes where name='IX_CRM_FullIndexTables_CobjectCreateTime')
	            CREATE NONCLUSTERED INDEX IX_CRM_FullIndexTables_CobjectCreateTime ON dbo.CRM_FullIndexTables
	            (
	                CobjectCreateTime
	            ) ON [PRIMARY]

            "))
            {
                db.ExecuteNonQuery(dbCmd);
            }
        }

        /// <summary>
        /// 更新数据全文索引初始化状态
        /// </summary>
        private void UpdateInitState()
        {
            // Sets the state parameter to 2. It is reached only after UpdateFullIndex and
            // CreateIndex have both returned without throwing, so a failure in either leaves the
            // flag unchanged.
            SqlDatabase db = new SqlDatabase(m_constr);
            using (DbCommand dbCmd = db.GetSqlStringCommand("update CRM_SystemParameter set Value=2 where Parameter='FirstBuildFullIndexState'"))
            {
                db.ExecuteNonQuery(dbCmd);
            }
        }

        /// <summary>
        /// 重建全文索引表
        /// </summary>
        private void UpdateFullIndex()
        {
            SqlDatabase db = new SqlDatabase(m_constr);
            // The summary table is truncated only if it exists as a user table. After that,
            // sp_fulltext_table with 'start_full' asks SQL Server to run a full population of the
            // full-text index on CRM_FullIndexTables over the freshly filled rows.
            using (DbCommand dbCmd = db.GetSqlStringCommand(@"
                IF  EXISTS ( SELECT 1 FROM syscolumns WHERE   id = OBJECT_ID(N'dbo.[CRM_FullIndexTablesSearchResultTotal]')  AND OBJECTPROPERTY(id, N'IsUserTable') = 1 )  
                    truncate table CRM_FullIndexTablesSearchResultTotal

                exec sp_fulltext_table 'CRM_FullIndexTables','start_full'

            "))
            {
                db.ExecuteNonQuery(dbCmd);
            }
        }

        /// <summary>
        /// 数据填充全文索引表
        /// </summary>         
        private void FillData(int ID, Action<DataHandResult> callback, Action serviceCallBack)
        {
            // The parent task is created here but not started until the end of the method. Its
            // body only creates and starts the children. Because each child uses AttachedToParent,
            // the parent does not count as finished until all 17 children have ended.
            Task firstTask = new Task(() =>
            {
                //创建二级子任务
                Task secondBbsTask = new Task(() =>
                {
                    // Each child builds its own DAL from m_constr and calls DataHandle. The bool
                    // it returns is not read, and the DataHandle methods in these files catch
                    // their own exceptions and return false.
                    new BBsTopicDAL(m_constr).DataHandle();

                }, TaskCreationOptions.AttachedToParent);

                Task secondInterunitTask = new Task(() =>
                {
                    new InterunitDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondLinkTask = new Task(() =>
                {
                    new LinkmanDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);


                Task secondContractTask = new Task(() =>
                {
                    new ContractDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondPriceTask = new Task(() =>
                {
                    new PriceDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondMyTaskTask = new Task(() =>
                {
                    new MyTaskDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondScheduleTask = new Task(() =>
                {
                    new ScheduleDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondSalesRegisterDALTask = new Task(() =>
                {
                    new SalesRegisterDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondSalesTaskDALTask = new Task(() =>
                {
                    new SalesTaskDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondServiceTask = new Task(() =>
                {
                    new ServiceDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondFeeTask = new Task(() =>
                {
                    new FeeDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondActivityTask = new Task(() =>
                {
                    new ActivityDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondWorkFlowTask = new Task(() =>
                {
                    new WorkFlowDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondMeetTask = new Task(() =>
                {
                    new MeetDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondCarUseTask = new Task(() =>
                {
                    new CarUseDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondOfficeInTask = new Task(() =>
                {
                    new OfficeInDAL(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);

                Task secondOfficeOutTask = new Task(() =>
                {
                    new OfficeOutDAl(m_constr).DataHandle();
                }, TaskCreationOptions.AttachedToParent);



                //启动二级子任务
                secondContractTask.Start();

                // The children run concurrently on the thread pool, so the order of these Start
                // calls does not set the order in which they finish or write rows.
                secondPriceTask.Start();

                secondBbsTask.Start();

                secondInterunitTask.Start();

                secondLinkTask.Start();

                secondMyTaskTask.Start();

                secondScheduleTask.Start();

                secondSalesRegisterDALTask.Start();

                secondSalesTaskDALTask.Start();

                secondServiceTask.Start();

                secondFeeTask.Start();

                secondActivityTask.Start();

                secondWorkFlowTask.Start();

                secondMeetTask.Start();

                secondCarUseTask.Start();

                secondOfficeInTask.Start();

                // The parent's delegate returns right after this last Start. The continuations
                // still wait for the attached children to end.
                secondOfficeOutTask.Start();

            });

            // This continuation runs only when the parent and every attached child ran to
            // completion. It does not run if any child threw.
            firstTask.ContinueWith(t =>
            {

                //创建初始化填允后的索引，并更新状态
                try
                {
                    // The order matters. The population runs on the full table first, then the
                    // indexes dropped by ClearIndexTable are rebuilt, and only then is the state
                    // flag set.
                    UpdateFullIndex();
                    CreateIndex();
                    UpdateInitState();
                    if (callback != null)
                    {
                        // Success is reported only after all three follow-up steps have succeeded.
                        callback(new DataHandResult() { isOk = true, ErrMsg = "处理完成", TaskID = ID, callBack = serviceCallBack });
                    }
                }
                catch (Exception e)
                {
                    // A failure in any of the three follow-up steps is reported with that
                    // exception's message. Any steps after the failing one are skipped.
                    if (callback != null)
                    {
                        callback(new DataHandResult() { isOk = false, ErrMsg = e.Message, TaskID = ID, callBack = serviceCallBack });
                    }
                }

            }, TaskContinuationOptions.OnlyOnRanToCompletion);


            // This continuation runs only when the parent faulted. An exception thrown inside an
            // attached child is carried into the parent's AggregateException.
            firstTask.ContinueWith(t =>
            {

                StringBuilder errMsg = new StringBuilder();

                t.Exception.Flatten();

                // Each inner exception contributes its Message and Source on separate lines. With
                // two failing children, the text holds two such blocks in the order the exceptions
                // appear.
                foreach (Exception innerException in t.Exception.InnerExceptions)
                {
                    errMsg.AppendFormat("\r\n错误消息：{0}\r\n{1}\r\n", innerException.Message, innerException.Source);
                }

                // Because the predicate accepts every exception, Handle throws nothing and
                // execution reaches the callback below.
                t.Exception.Handle(Err =>
                {

                    return true;
                });

                if (callback != null)
                {
                    // The failure result carries the combined text of every inner exception, not
                    // just the first.
                    callback(new DataHandResult() { isOk = false, ErrMsg = errMsg.ToString(), TaskID = ID, callBack = serviceCallBack });
                }

            }, TaskContinuationOptions.OnlyOnFaulted);

            // The parent starts only after both continuations are attached. FillFullindexData
            // returns at once without waiting, and the result arrives later on a pool thread
            // through the callback.
            firstTask.Start();
        }
    }
}
