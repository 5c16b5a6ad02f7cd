/*
 * Drives background full-text indexing: it fetches pending tasks, turns each task's source record
 * into a FullIndexInfo, writes it to the index table and then removes the task. ProcessTask looks
 * the record up through BehindTaskManageDAL, builds searchable text with the per-object DAL's
 * FillFullSearchContent, and inserts or updates the entry through FullIndexManager.
 * ProcessIniFullTexTask hands initial filling to InitFillFullIndex and finishes in
 * InitFillFullIndexCallBack. Both paths delete the dispatch row afterwards, and IncrementalUpdate
 * lets callers trigger SQL Server's incremental population on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Model;
using ZalvoLio.Frame.Service.Logging;
using System.Data;
using ZalvoLio.Common.DataReader;
using System.Text;

namespace ZalvoLio.FullIndex
{
    /// <summary>
    /// 后台任务管理
    /// </summary>
    public class BehindTaskManager
    {
        private static char char1 = Convert.ToChar(1);

        /// <summary>
        /// Built once from the connection string. m_con is kept as well, because FullIndexManager
        /// and InitFillFullIndex get a fresh instance on each call.
        /// </summary>
        private BehindTaskManageDAL Dal;

        //数据库链接
        private string m_con;
        public BehindTaskManager(string con)
        {
            m_con = con;
            Dal = new BehindTaskManageDAL(con);
        }

        /// <summary>
        /// 获取还没有执行的任务
        /// </summary>
        /// <returns></returns>
        public List<BehindTaskInfo> GetLastTask()
        {
            // SelectLastTask does all the filtering of which tasks are pending; this method only
            // converts the rows.
            DataTable dt = Dal.SelectLastTask();
            // An empty table returns null rather than an empty list, so callers must check for
            // null before looping.
            if (dt.Rows.Count > 0)
            {
                List<BehindTaskInfo> list = new List<BehindTaskInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    // Each row becomes one task, kept in the order the stored procedure returned
                    // them.
                    list.Add(new BehindTaskInfo(row));
                }

                return list;
            }

            return null;

        }

        /// <summary>
        /// 处理初始化任务
        /// </summary>
        /// <param name="task"></param>
        public void ProcessIniFullTexTask(BehindTaskInfo task, Action callback)
        {
            // task.ID must be set or .Value throws. InitFillFullIndexCallBack is passed as the
            // completion handler together with the caller's callback.
            InitFillFullIndex initFill = new InitFillFullIndex(m_con);
            initFill.FillFullindexData(task.ID.Value, this.InitFillFullIndexCallBack, callback);
        }

        /// <summary>
        /// 初始化填充全文索引回调方法
        /// </summary>
        /// <param name="re"></param>
        private void InitFillFullIndexCallBack(DataHandResult re)
        {

            // The task row is deleted first, whatever the outcome. A failed fill leaves only an
            // error log entry, and the result's callBack still runs afterwards.
            Dal.DelTask(re.TaskID);
            if (re.isOk == false)
            {
                Log.Error("初始填充全文索引出错：" + re.ErrMsg);
            }
            // callBack is optional; when the result carries none, nothing further happens.
            if (re.callBack != null)
            {
                re.callBack();
            }
        }

        /// <summary>
        /// 处理任务
        /// </summary>
        /// <param name="task"></param>
        public void ProcessTask(BehindTaskInfo task)
        {
            // A null task is ignored and nothing is deleted. For any other task, the dispatch row
            // is deleted at the end by task.ID, which must not be null. This happens even when no
            // source row or no matching case was found.
            if (task == null)
            {
                return;
            }

            //查询出要建立索引的记录
            DataRow row = Dal.SelectIndexSource(task.TaskType, task.CobjectTypeId);
            // A null row means the task type has no query or the object returned no row. In that
            // case no index entry is written and the task is only deleted.
            if (row != null)//如果存在源记录，继续创建索引
            {
                FullIndexInfo index = null;
                // One builder is handed to whichever FillFullSearchContent runs; 2048 is only its
                // initial capacity.
                StringBuilder builder = new StringBuilder(2048);
                String content;
                String TypeID;
                DataTable dt;

                // Every case fills the same fields, but the column names differ by object. Most
                // use TypeID, CreateDate, ModifyDate and CreatorTypeID. Meet, CarUse, OfficeOut
                // and OfficeIn key on ID, and the last three take CreateTime and LastModifyTime
                // instead.
                switch (task.TaskType)
                {
                    // BBS topics and services load extra child rows before building content; every
                    // other case builds it from the source row alone.
                    case BehindTaskType.BBsTopic:
                        // The topic's TypeID is read once because it serves both as the key for
                        // loading replies and as the entry's CobjectId.
                        TypeID = row.ReadString("TypeID");
                        dt = Dal.GetReplayList(TypeID);
                        // The reply table is turned into a DataRow array for
                        // FillFullSearchContent, which receives the topic row and the replies
                        // together.
                        content = BBsTopicDAL.FillFullSearchContent(builder, row, dt.Rows.Cast<DataRow>().ToArray());
                        // Only BBS topics fill ParentId and StyleTypeID from the row. Every other
                        // case leaves ParentId unset and StyleTypeID null.
                        index = new FullIndexInfo()
                        {
                            CobjectId = TypeID,
                            CobjectType = CrmBizObjectType.BbsTopic,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            ParentId = row.ReadString("ParentTypeID"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = row.ReadString("Style"),
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    // Interunit rows are indexed as CrmBizObjectType.Custom, with the name column
                    // as the title.
                    case BehindTaskType.Interunit:
                        content = InterunitDAL.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("TypeID"),
                            CobjectType = CrmBizObjectType.Custom,
                            Title = row.ReadString("name"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;

                    // Linkman rows are indexed as Contacts and take their title from Name rather
                    // than Subject.
                    case BehindTaskType.Linkman:
                        content = LinkmanDAL.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("TypeID"),
                            CobjectType = CrmBizObjectType.Contacts,
                            Title = row.ReadString("Name"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    case BehindTaskType.Activity:
                        content = ActivityDAL.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("TypeID"),
                            CobjectType = CrmBizObjectType.Activity,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    case BehindTaskType.Fee:
                        content = FeeDAL.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("TypeID"),
                            CobjectType = CrmBizObjectType.Fee,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    // Price records name their creator in createemployeetypeid instead of
                    // CreatorTypeID.
                    case BehindTaskType.Price:
                        content = PriceDAL.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("TypeID"),
                            CobjectType = CrmBizObjectType.Price,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("createemployeetypeid"),
                        };
                        break;
                    case BehindTaskType.Contract:
                        content = ContractDAL.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("TypeID"),
                            CobjectType = CrmBizObjectType.Contract,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    case BehindTaskType.Service:

                        // Child rows here come from GetReplayList, the same reply query the BBS
                        // case uses, keyed on the service's TypeID. They are passed to
                        // ServiceDAL.FillFullSearchContent.
                        TypeID = row.ReadString("TypeID");
                        dt = Dal.GetReplayList(TypeID);
                        content = ServiceDAL.FillFullSearchContent(builder, row, dt.Rows.Cast<DataRow>().ToArray());
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("TypeID"),
                            CobjectType = CrmBizObjectType.Service,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    case BehindTaskType.SalesTask:
                        content = SalesTaskDAL.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("TypeID"),
                            CobjectType = CrmBizObjectType.SaleTast,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    case BehindTaskType.SalesRegister:
                        content = SalesRegisterDAL.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("TypeID"),
                            CobjectType = CrmBizObjectType.SaleRegister,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    case BehindTaskType.MyTask:
                        content = MyTaskDAL.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("TypeID"),
                            CobjectType = CrmBizObjectType.TodoList,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    case BehindTaskType.Schedule:
                        content = ScheduleDAL.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("TypeID"),
                            CobjectType = CrmBizObjectType.Schedule,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    case BehindTaskType.WorkFlow:
                        content = WorkFlowDAL.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("TypeID"),
                            CobjectType = CrmBizObjectType.WorkFlow,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    case BehindTaskType.Meet:
                        content = MeetDAL.FillFullSearchContent(builder, row);
                        // Meet keys on ID and reads its creator from createtypeid, but keeps
                        // CreateDate and ModifyDate like the TypeID-based cases.
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("ID"),
                            CobjectType = CrmBizObjectType.Meet,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateDate"),
                            LastUpdateTime = row.ReadDateTime("ModifyDate"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("createtypeid"),
                        };
                        break;
                    case BehindTaskType.CarUse:
                        content = CarUseDAL.FillFullSearchContent(builder, row);
                        // CarUse, OfficeOut and OfficeIn share one shape: ID as the key, with
                        // CreateTime and LastModifyTime as the dates.
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("ID"),
                            CobjectType = CrmBizObjectType.CarUse,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateTime"),
                            LastUpdateTime = row.ReadDateTime("LastModifyTime"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    case BehindTaskType.OfficeOut:
                        content = OfficeOutDAl.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("ID"),
                            CobjectType = CrmBizObjectType.OfficeOut,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateTime"),
                            LastUpdateTime = row.ReadDateTime("LastModifyTime"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    case BehindTaskType.OfficeIn:
                        content = OfficeInDAL.FillFullSearchContent(builder, row);
                        index = new FullIndexInfo()
                        {
                            CobjectId = row.ReadString("ID"),
                            CobjectType = CrmBizObjectType.OfficeIn,
                            Title = row.ReadString("Subject"),
                            CobjectCreateTime = row.ReadDateTime("CreateTime"),
                            LastUpdateTime = row.ReadDateTime("LastModifyTime"),
                            IndexContent = content,
                            StyleTypeID = null,
                            CreatorTypeId = row.ReadString("CreatorTypeID"),
                        };
                        break;
                    // Unlisted types leave index null. SelectIndexSource maps the same set of
                    // types, so for them row is already null.
                    default: break;
                }

                // index is null only when the task type has no case. Otherwise an entry is
                // written, even if FillFullSearchContent produced empty text.
                if (index != null)
                {
                    // A new FullIndexManager is created for each task, on the same connection
                    // string.
                    FullIndexManager m = new FullIndexManager(m_con);
                    // Existence is looked up by object id and type together. A new entry stores
                    // every field, while an existing one only gets Title, IndexContent and a fresh
                    // LastUpdateTime. ParentId, StyleTypeID, CreatorTypeId and CobjectCreateTime
                    // therefore keep their first values.
                    if (!m.IsExist(index.CobjectId, index.CobjectType))//创建
                    {
                        m.Add(index);
                    }
                    else//更新
                    {
                        m.Update(index);
                    }
                }
            }

            //删除
            Dal.DelTask(task.ID.Value);

        }


        /// <summary>
        /// 增量更新全文索引
        /// </summary>
        public void IncrementalUpdate()
        {
            // Only starts SQL Server's incremental population and clears the cached totals;
            // pending tasks are left as they are.
            Dal.IncrementalUpdate();
        }
    }
}
