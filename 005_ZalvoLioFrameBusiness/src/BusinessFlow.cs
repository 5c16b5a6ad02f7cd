/*
 * Runs a persisted publish/subscribe pipeline. Pushed business objects are stored in
 * CRM_BusinessFlowMessage, queued, and handed by a background handler, one per poll call, to every
 * subscriber registered for the object's type. When a subscriber handles a message and asks to
 * monitor its result, it yields a dest/source pair that is stored in CRM_BusinessFlowMessageMap
 * and queued for the singleton's own poll, which asks the source-type subscribers to confirm the
 * dest and requeues the pair until all do. Per-subscriber completion is recorded in
 * CRM_BusinessFlowMessageDealLog, keyed by message hash, subscriber hash and a flag, so retries
 * skip subscribers already done. The constructor reloads any remaining stored rows into both
 * queues, and Multimap, a concurrent dictionary of lists, holds the subscribers by object type.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Db;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.Scheduler;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Frame.Business
{
    /// <summary>
    /// 业务消息处理过程中，返回消息的创建及改变
    /// </summary>
    public class BusinessMapMessageEventArgs:EventArgs
    {
        /// <summary>
        /// Carries a dest/source pair and whether its map row is being created or removed;
        /// HandleBusinessMapMessagePersist inserts for create and deletes for any other flag.
        /// </summary>
        public BusinessMapMessageEventArgs(BusinessObjectInfo destmessage,BusinessObjectInfo sourcemessage,PersistOperation o)
        {
            dest = destmessage;
            source = sourcemessage;

            Flag = o;
        }

        public BusinessObjectInfo dest;

        public BusinessObjectInfo source;

        public PersistOperation Flag;

      
    }

    /// <summary>
    /// 业务过程消息改变事件
    /// </summary>
    public class BusinessMessageEventArgs:EventArgs
    {
        /// <summary>
        /// Wraps one pushed message with the operation to apply to its CRM_BusinessFlowMessage row:
        /// create when the handler queues it, remove once NotifyBusinessMessage reports every
        /// subscriber step finished without error.
        /// </summary>
        public BusinessMessageEventArgs(BusinessObjectInfo info, PersistOperation o)
        {
            business = info;

            Flag = o;
        }

        public BusinessObjectInfo business;

        public PersistOperation Flag;
    }

    /// <summary>
    /// 业务对象流 A==>B==>c A+B==>D  A==>c
    /// </summary>
    public sealed class BusinessFlow : IBusinessPublisher,ISchedulerTask
    {
        #region  Private Const

        /// <summary>
        /// Flag values that split CRM_BusinessFlowMessageDealLog rows: 0 marks a subscriber as done
        /// with a plain message, and 1 marks it as done confirming a dest/source pair, so the same
        /// hashes can appear under both without clashing.
        /// </summary>
        private const int conBusinessMessageLog = 0;

        private const int conBusinessMessageMapLog = 1;
        
        #endregion

        #region  Private Variant

        /// <summary>
        /// Serves as the value passed to both PollTimer instances and as the WaitOne timeout, in
        /// milliseconds, for each subscriber callback.
        /// </summary>
        private const int _messageHandle = 5000;//ms

        /// <summary>
        /// Subscribers keyed by the ObjectType they listen to; read by both poll paths and changed
        /// through Add and Remove.
        /// </summary>
        private readonly Multimap<string, IBusinessSubscriber> _Subscriber;

        /// <summary>
        /// Pending dest/source pairs with the dest as Key and the source as Value; fed by
        /// NotifyBusinessMessage and the startup load, and drained one per call by DoSchedulerTask,
        /// which puts unfinished pairs back at the tail.
        /// </summary>
        private readonly ConcurrentQueue<KeyValuePair<BusinessObjectInfo, BusinessObjectInfo>> businessmap;

        /// <summary>
        /// Owns the queue of plain messages and its own poll timer; created in the constructor
        /// before the startup load fills its queue.
        /// </summary>
        private readonly BusinessMessgaeHandler messageHandler;

        /// <summary>
        /// Built during type initialization, so the constructor's database reads and timer start
        /// run then; an exception there surfaces as TypeInitializationException.
        /// </summary>
        private static readonly BusinessFlow _instance = new BusinessFlow();

        #endregion

        #region public Propertys

        /// <summary>
        /// 业务流程事件监视            
        /// </summary>
       public static BusinessFlow Intance
       {
           get { return  _instance;}
       }
        #endregion

        #region BusinessMapMessage Operation

       /// <summary>
       /// Single database handle used by every insert, delete and lookup below; assigned in the
       /// constructor before the persisted rows are loaded.
       /// </summary>
       protected Database _DbInstance;

       public delegate void BusinessMapMessagePersistEventHandler(object sender,BusinessMapMessageEventArgs e);

       /// <summary>
       /// Raised after a map row has been inserted or deleted; an exception from a handler
       /// propagates to the caller, which in both poll paths counts as a failure for that message
       /// or pair.
       /// </summary>
       public  event BusinessMapMessagePersistEventHandler onBusinessMapMessagePersistEventHandler;

       /// <summary>
       /// The result is the two GetMD5 values joined by an underscore in argument order, so every
       /// caller must pass the pair in the same order for deal-log lookups to match stored rows.
       /// </summary>
       private string GetBusinessMapMessagMD5Hash(BusinessObjectInfo source,BusinessObjectInfo dest)
       {
           return string.Format("{0}_{1}",source.GetMD5(),dest.GetMD5());
       }

       /// <summary>
       /// Create inserts both halves of the pair plus the combined hash; any other flag deletes the
       /// map row matched on both types and keys, and also clears this pair's deal-log rows so the
       /// subscriber records go with it.
       /// </summary>
       private void HandleBusinessMapMessagePersist(BusinessMapMessageEventArgs e)
       {
           DbCommand dbCommand;
            if (e.Flag == PersistOperation.create)
            {
                dbCommand=_DbInstance.GetSqlStringCommand(@"insert CRM_BusinessFlowMessageMap(
                SourcecurOper,SourceObjectType,SourceObjectKey,SourcePersistOperation,SourceAttachInfo,
                DestcurOper,DestObjectType,DestObjectKey,DestPersistOperation,DestAttachInfo,MD5Hash)
                values(@SourcecurOper,@SourceObjectType,@SourceObjectKey,@SourcePersistOperation,@SourceAttachInfo,
                    @DestcurOper,@DestObjectType,@DestObjectKey,@DestPersistOperation,@DestAttachInfo,@MD5Hash)
                ");

                _DbInstance.AddInParameter(dbCommand, "SourcecurOper", System.Data.DbType.String, e.source.curOper);
                _DbInstance.AddInParameter(dbCommand, "SourceObjectType",System.Data.DbType.String,e.source.ObjectType);
                _DbInstance.AddInParameter(dbCommand, "SourceObjectKey", System.Data.DbType.String, e.source.ObjectKey);
                _DbInstance.AddInParameter(dbCommand, "SourcePersistOperation", System.Data.DbType.String, e.source.PersistOperation);
                _DbInstance.AddInParameter(dbCommand, "SourceAttachInfo", System.Data.DbType.String, e.source.AttachInfo);

                _DbInstance.AddInParameter(dbCommand, "DestcurOper", System.Data.DbType.String, e.dest.curOper);
                _DbInstance.AddInParameter(dbCommand, "DestObjectType", System.Data.DbType.String, e.dest.ObjectType);
                _DbInstance.AddInParameter(dbCommand, "DestObjectKey", System.Data.DbType.String, e.dest.ObjectKey);
                _DbInstance.AddInParameter(dbCommand, "DestPersistOperation", System.Data.DbType.String, e.dest.PersistOperation);
                _DbInstance.AddInParameter(dbCommand, "DestAttachInfo", System.Data.DbType.String, e.dest.AttachInfo);

                _DbInstance.AddInParameter(dbCommand, "MD5Hash", System.Data.DbType.String,GetBusinessMapMessagMD5Hash(e.dest,e.source));

            }
            else
            {
                // Both deletes run in one command; the map row is matched on types and keys only,
                // so every stored row with the same source and dest identities is removed
                // together.
                dbCommand=_DbInstance.GetSqlStringCommand(@"delete CRM_BusinessFlowMessageMap where 
                SourceObjectType=@SourceObjectType and SourceObjectKey=@SourceObjectKey
                and DestObjectType=@DestObjectType and DestObjectKey=@DestObjectKey
                delete CRM_BusinessFlowMessageDealLog where MessageMD5Hash=@MessageMD5Hash and Flag=@Flag");

                _DbInstance.AddInParameter(dbCommand, "SourceObjectType", System.Data.DbType.String, e.source.ObjectType);
                _DbInstance.AddInParameter(dbCommand, "SourceObjectKey", System.Data.DbType.String, e.source.ObjectKey);

                _DbInstance.AddInParameter(dbCommand, "DestObjectType", System.Data.DbType.String, e.dest.ObjectType);
                _DbInstance.AddInParameter(dbCommand, "DestObjectKey", System.Data.DbType.String, e.dest.ObjectKey);
                _DbInstance.AddInParameter(dbCommand, "MessageMD5Hash", System.Data.DbType.String, GetBusinessMapMessagMD5Hash(e.dest, e.source));
                _DbInstance.AddInParameter(dbCommand, "Flag", System.Data.DbType.String, conBusinessMessageMapLog);
            }

            _DbInstance.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Persists first and raises the event only if the insert or delete succeeded, because an
        /// exception from HandleBusinessMapMessagePersist exits before the event.
        /// </summary>
        private void onBusinessMapMessage(BusinessMapMessageEventArgs e)
        {
            HandleBusinessMapMessagePersist(e);
            
            if(onBusinessMapMessagePersistEventHandler!=null)
            {
                onBusinessMapMessagePersistEventHandler(this, e);
            }
        }

        /// <summary>
        /// Records that one subscriber finished one message or pair; Flag picks which of the two
        /// logs the row belongs to.
        /// </summary>
        private void SaveBusinessMessageDealLog(string MessageMd5Hash,string SubscriberMD5Hash,int Flag)
        {
            DbCommand dbCommand = _DbInstance.GetSqlStringCommand(@"insert CRM_BusinessFlowMessageDealLog(
                Flag,MessageMD5Hash,SubscriberMD5Hash)values(@Flag,@MessageMD5Hash,@SubscriberMD5Hash)
                ");

            _DbInstance.AddInParameter(dbCommand, "Flag", System.Data.DbType.Int32, Flag);
            _DbInstance.AddInParameter(dbCommand, "MessageMD5Hash", System.Data.DbType.String, MessageMd5Hash);
            _DbInstance.AddInParameter(dbCommand, "SubscriberMD5Hash", System.Data.DbType.String, SubscriberMD5Hash);

            _DbInstance.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// The SQL returns 1 when a matching row exists and 0 otherwise, so ExecuteScalar always
        /// yields one value; for example, a subscriber already logged under flag 0 for a message
        /// makes this true, and NotifyBusinessMessage skips it.
        /// </summary>
        private bool CheckBusinessMessageDealLog(string MessageMd5Hash, string SubscriberMD5Hash,int Flag)
        {
            DbCommand dbCommand = _DbInstance.GetSqlStringCommand(@"
                if exists(select 1 from CRM_BusinessFlowMessageDealLog where Flag=@Flag and MessageMD5Hash=@MessageMD5Hash and SubscriberMD5Hash=@SubscriberMD5Hash)
                    select 1
                else
                    select 0
                ");
            _DbInstance.AddInParameter(dbCommand, "Flag", System.Data.DbType.Int32,Flag);
            _DbInstance.AddInParameter(dbCommand, "MessageMD5Hash", System.Data.DbType.String, MessageMd5Hash);
            _DbInstance.AddInParameter(dbCommand, "SubscriberMD5Hash", System.Data.DbType.String, SubscriberMD5Hash);

            return Convert.ToInt32(_DbInstance.ExecuteScalar(dbCommand)) == 1;
        }

        #endregion

        #region BusinessMessage Operation

        public delegate void BusinessMessagePersistEventHandler(object sender, BusinessMessageEventArgs e);

        /// <summary>
        /// 业务消息（未接收完毕）持久化处理
        /// </summary>
        public event BusinessMessagePersistEventHandler onBusinessMessagePersistEventHandler;

        /// <summary>
        /// Create inserts the message with its hash; any other flag deletes every row with the same
        /// type and key, together with the message's deal-log rows under flag 0.
        /// </summary>
        private void HandleBusinessMessagePersist(BusinessMessageEventArgs e)
        {
            DbCommand dbCommand;
            if (e.Flag == PersistOperation.create)
            {
                dbCommand =
                    _DbInstance.GetSqlStringCommand(@"insert CRM_BusinessFlowMessage(curOper,ObjectType,ObjectKey,PersistOperation,AttachInfo,MD5Hash)
                values(@curOper,@ObjectType,@ObjectKey,@PersistOperation,@AttachInfo,@MD5Hash)");

                _DbInstance.AddInParameter(dbCommand, "curOper", System.Data.DbType.String, e.business.curOper);
                _DbInstance.AddInParameter(dbCommand, "ObjectType", System.Data.DbType.String, e.business.ObjectType);
                _DbInstance.AddInParameter(dbCommand, "ObjectKey", System.Data.DbType.String, e.business.ObjectKey);
                _DbInstance.AddInParameter(dbCommand, "PersistOperation", System.Data.DbType.String,e.business.PersistOperation);
                _DbInstance.AddInParameter(dbCommand, "AttachInfo", System.Data.DbType.String, e.business.AttachInfo);

                _DbInstance.AddInParameter(dbCommand, "MD5Hash", System.Data.DbType.String, e.business.GetMD5());
            }
            else
            {
                dbCommand =
                    _DbInstance.GetSqlStringCommand(@"delete CRM_BusinessFlowMessage where 
                ObjectType=@ObjectType and ObjectKey=@ObjectKey;
                delete CRM_BusinessFlowMessageDealLog where MessageMD5Hash=@MessageMD5Hash and Flag=@Flag
                ");

                _DbInstance.AddInParameter(dbCommand, "ObjectType", System.Data.DbType.String, e.business.ObjectType);
                _DbInstance.AddInParameter(dbCommand, "ObjectKey", System.Data.DbType.String, e.business.ObjectKey);

                _DbInstance.AddInParameter(dbCommand, "MessageMD5Hash", System.Data.DbType.String, e.business.GetMD5());
                _DbInstance.AddInParameter(dbCommand, "Flag", System.Data.DbType.Int32, conBusinessMessageLog);
            }

            _DbInstance.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Persists before raising the event, as onBusinessMapMessage does; an exception from
        /// either reaches the caller, which for the handler's Add means PushMessage throws after
        /// the message is already queued.
        /// </summary>
        private void onBusinessMessageHandle(BusinessMessageEventArgs e)
        {
            HandleBusinessMessagePersist(e);

            if(onBusinessMessagePersistEventHandler!=null)
            {
                onBusinessMessagePersistEventHandler(this, e);
            }
        }
        #endregion

        #region TaskInnerExceptioin

        /// <summary>
        /// 未处理的内部异常
        /// </summary>
        public event TaskInnerExceptoinHandler OnTaskInnerExceptionHandler;

        /// <summary>
        /// Matches the signature of TaskScheduler.UnobservedTaskException so the runtime's event
        /// args can be forwarded unchanged.
        /// </summary>
        public delegate void TaskInnerExceptoinHandler(object sender,UnobservedTaskExceptionEventArgs e);

        /// <summary>
        /// Logs before notifying listeners, so the exception is recorded even when no one
        /// subscribes.
        /// </summary>
        private void onTaskInnerExceptionHandle(UnobservedTaskExceptionEventArgs e)
        {
            CrmLogger.Write(e);

            if (OnTaskInnerExceptionHandler != null)
            {
                OnTaskInnerExceptionHandler(this, e);
            }
        }

        #endregion


        #region Sub--class

        /// <summary>
        /// Consumes plain messages: Add and Ini fill the queue, and each poll call hands at most
        /// one message to a background task that notifies subscribers.
        /// </summary>
        private class BusinessMessgaeHandler : ISchedulerTask
        {
            /// <summary>
            /// Holds messages waiting for delivery; a message whose delivery reports a failure is
            /// not re-enqueued here, but its stored row remains for the next startup load.
            /// </summary>
            private readonly ConcurrentQueue<BusinessObjectInfo> _message = new ConcurrentQueue<BusinessObjectInfo>();

            private PollTimer timer;

            private BackgroundScheduler Scheduler;
            
            private BusinessFlow _business;

            public BusinessMessgaeHandler(BusinessFlow bf)
            {
                // UnobservedTaskException is process-wide, so this handler sees faults from any
                // task, including the delivery tasks started below.
                TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

                _business = bf;

                // Starts polling right away; the owning constructor loads stored messages into the
                // same queue afterwards through Ini.
                Scheduler = new BackgroundScheduler(this);
                timer = new PollTimer(_messageHandle);
                timer.StartPolling(Scheduler.FixTimeWork);
            }

            private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
            {
                // Marking the exception observed keeps the runtime from escalating it once the
                // faulted task is collected.
                e.SetObserved();
                _business.onTaskInnerExceptionHandle(e);
            }
            
            /// <summary>
            /// Guards against re-entry while a call runs; it is cleared as soon as the delivery
            /// task is started, not when it finishes, so tasks from consecutive calls can run at
            /// the same time.
            /// </summary>
            private bool Handling=false;

            /// <summary>
            /// Used for newly pushed messages; the create event stores the row so the message
            /// survives a restart until its delivery completes.
            /// </summary>
            public void Add(BusinessObjectInfo ob)
            {
                _message.Enqueue(ob);

                _business.onBusinessMessageHandle(new BusinessMessageEventArgs(ob,PersistOperation.create));
            }

            /// <summary>
            /// Used only for rows loaded at startup, so unlike Add it raises no create event and
            /// writes nothing.
            /// </summary>
            public void Ini(List<BusinessObjectInfo> lst)
            {
                foreach(var p in lst)
                {
                    _message.Enqueue(p);
                }
            }

            /// <summary>
            /// Each call starts delivery of at most one message, so three queued messages need
            /// three calls before all are in flight.
            /// </summary>
            public void DoSchedulerTask()
            {
                BusinessObjectInfo info;

                if(Handling)
                {
                    return;
                }

                Handling = true;

                if(_message.TryDequeue(out info))
                {
                    // Written by NotifyBusinessMessage inside the task; only true removes the
                    // stored row, and otherwise the row stays for the next startup.
                    bool isAllOk = false;

                    Task.Factory.StartNew(() =>
                        {
                            _business.NotifyBusinessMessage(info, out isAllOk);

                            if (isAllOk)
                            {
                                _business.onBusinessMessageHandle(new BusinessMessageEventArgs(info, PersistOperation.remove));
                            }
                        });
                }

                Handling = false;
            }

        }

        #endregion
        
        #region Private Mehtod

        /// <summary>
        /// Order matters: the subscriber map and pair queue must exist before anything uses them,
        /// the handler must exist before LoadBusinessMessageFromPersist passes it the stored
        /// messages, and _DbInstance must be set before either load runs.
        /// </summary>
        private BusinessFlow()
        {
            _Subscriber=new Multimap<string, IBusinessSubscriber>();

            businessmap=new ConcurrentQueue<KeyValuePair<BusinessObjectInfo, BusinessObjectInfo>>();

            messageHandler=new BusinessMessgaeHandler(this);

            _DbInstance = DbFactory.CreateDatabaseInstance(Configuration.Configuration.Instance.Setting.DBConfigInfo.CurrDbType, Configuration.Configuration.Instance.Setting.DBConfigInfo.ConStr);
            
            LoadBusinessMessageFromPersist();

            LoadBusinessMapMessageFromPersist();

            // The singleton's own timer drives DoSchedulerTask over the pair queue, separately
            // from the handler's timer over plain messages.
            Scheduler = new BackgroundScheduler(this);

            timer = new PollTimer(_messageHandle);
            timer.StartPolling(Scheduler.FixTimeWork);
        }

        /// <summary>
        /// Mirrors BusinessEndCall so it can be started with BeginInvoke and its out flag read back
        /// through EndInvoke.
        /// </summary>
        private delegate BusinessObjectInfo HandleMessageDelegate(BusinessObjectInfo info,out bool isHandled);

        /// <summary>
        /// AllOk starts true and is cleared only when a subscriber step throws; a subscriber that
        /// returns isHandled false is not logged as done, yet leaves AllOk true.
        /// </summary>
        private void NotifyBusinessMessage(BusinessObjectInfo info,out bool AllOk)
        {
            bool isHandled;

            AllOk = true;

            // Computed once and reused as the deal-log key for every subscriber of this message.
            var infomd5 = info.GetMD5();
            
            // The indexer adds an empty list when the type has no entry, so the loop then runs
            // zero times and AllOk stays true.
            foreach(var s in _Subscriber[info.ObjectType])
            {
                try
                {
                    // The subscriber's own hash, combined with the message hash and flag 0,
                    // identifies its deal-log row.
                    var smd5 = FunCommon.GetMd5Hash(s);

                    if (!CheckBusinessMessageDealLog(infomd5, smd5,conBusinessMessageLog))
                    {
                        HandleMessageDelegate hdel = s.BusinessEndCall;

                        // The callback runs on a pool thread; WaitOne gives it up to 5000 ms, then
                        // EndInvoke returns its result and isHandled, waiting further if the call
                        // has not finished.
                        var async = hdel.BeginInvoke(info, out isHandled, null, null);
                        async.AsyncWaitHandle.WaitOne(_messageHandle);
                        var destinfo = hdel.EndInvoke(out isHandled, async);
                        async.AsyncWaitHandle.Close();

                        if (isHandled)
                        {
                            // Only subscribers that ask to monitor their result produce a pair;
                            // the pair is queued before its row is written, and if the write
                            // throws, the catch clears AllOk and skips the deal-log write for this
                            // subscriber.
                            if (s.MonitorDestBusiness)
                            {
                                businessmap.Enqueue(new KeyValuePair<BusinessObjectInfo, BusinessObjectInfo>(destinfo, info));

                                onBusinessMapMessage(new BusinessMapMessageEventArgs(destinfo,info, PersistOperation.create));
                            }

                            // Logged only after the callback and any map persistence succeed, so a
                            // throw above leaves this subscriber eligible on a retry.
                            SaveBusinessMessageDealLog(infomd5, FunCommon.GetMd5Hash(s),conBusinessMessageLog);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are isolated per subscriber: the loop continues with the next one,
                    // and the message's stored row is kept because AllOk is false.
                    CrmLogger.Write(e);
                    AllOk = false;
                }
            }
        }

        #endregion

        #region IBusinessPublisher Implement

        /// <summary>
        /// Mirrors CheckDestBusiness so it can run through BeginInvoke, with its out flag returned
        /// by EndInvoke.
        /// </summary>
        private delegate bool CheckDestMessageDelegate(BusinessObjectInfo dest, BusinessObjectInfo source, out bool noContinueCheck);

        /// <summary>
        /// Subscribers are grouped by their ObjectType; ContainsValue uses the list's Contains, so
        /// adding the same instance twice keeps a single entry.
        /// </summary>
        public void Add(IBusinessSubscriber Subscriber)
        {
            if(!_Subscriber.ContainsValue(Subscriber.ObjectType, Subscriber))
            {
                _Subscriber.Add(Subscriber.ObjectType, Subscriber);
            }
        }

        /// <summary>
        /// 移除观察者
        /// </summary>
        /// <param name="Subscriber"></param>
        public void Remove(IBusinessSubscriber Subscriber)
        {
            // Removes only the instance; the type key stays in the map even with an empty list, so
            // PushMessage still accepts messages of that type.
            _Subscriber.Remove(Subscriber.ObjectType, Subscriber);
        }

        /// <summary>
        /// 将对象抛入流程
        /// </summary>
        public void PushMessage(BusinessObjectInfo info)
        {
            // Messages for a type with no key in the subscriber map are dropped without being
            // persisted.
            if(!_Subscriber.ContainsKey(info.ObjectType))
            {
                return;
            }

            messageHandler.Add(info);
        }
        #endregion

        #region ISchedulerTask Implement

        private PollTimer timer;

        private BackgroundScheduler Scheduler;

        private bool Handling=false;

        /// <summary>
        /// Takes one pair per call, asks each source-type subscriber to check the dest, and either
        /// removes the pair's rows or puts the pair back at the tail for a later call.
        /// </summary>
        public void DoSchedulerTask()
        {
            if(Handling)
            {
                return;
            }

            Handling = true;

            KeyValuePair<BusinessObjectInfo, BusinessObjectInfo> Ob;

            // Starts true, so a pair whose source type has no subscribers counts as finished and
            // is removed on its first pass.
            bool isAllOk=true;

            if (businessmap.TryDequeue(out Ob))
            {
                // Ob.Key is the dest object and Ob.Value the source, so mapHash has the form
                // "{destMD5}_{sourceMD5}". This matches the hash stored by
                // HandleBusinessMapMessagePersist, which also passes dest first.
                var mapHash = GetBusinessMapMessagMD5Hash(Ob.Key,Ob.Value);

                // Subscribers are looked up by the source's type, the same ones
                // NotifyBusinessMessage called when the dest was produced.
                foreach(var s in _Subscriber[Ob.Value.ObjectType])
                {
                    try
                    {
                        var smd5 = FunCommon.GetMd5Hash(s);

                        // Uses flag 1 with the pair hash, so a subscriber that confirmed on an
                        // earlier pass is skipped; with subscriber A confirmed and B failing, only
                        // B is asked again when the pair comes back.
                        if (!CheckBusinessMessageDealLog(mapHash, smd5,conBusinessMessageMapLog))
                        {
                            bool noContinueCheck;
                            CheckDestMessageDelegate destF = s.CheckDestBusiness;

                            var async = destF.BeginInvoke(Ob.Key,Ob.Value,out noContinueCheck, null, null);
                            async.AsyncWaitHandle.WaitOne(_messageHandle);

                            // A subscriber is done only when it returns true and sets
                            // noContinueCheck; a true result with noContinueCheck false, or a
                            // false result, keeps the pair pending without logging.
                            if (destF.EndInvoke(out noContinueCheck, async))
                            {
                                if (noContinueCheck)
                                {
                                    SaveBusinessMessageDealLog(mapHash, smd5,conBusinessMessageMapLog);
                                }
                                else
                                {
                                    isAllOk = false;
                                }
                            }
                            else
                            {
                                isAllOk = false;
                            }

                            async.AsyncWaitHandle.Close();
                        }
                    }
                    catch(Exception e)
                    {
                        CrmLogger.Write(e);

                        isAllOk = false;
                    }
                }

                // A failed pair goes to the tail, so other pairs are tried before it comes round
                // again.
                if(!isAllOk)
                {
                    businessmap.Enqueue(Ob);
                }
                else
                {
                    try
                    {
                        // The remove event deletes the map row and this pair's flag-1 deal-log
                        // rows; if that or a listener throws, the pair is queued again.
                        onBusinessMapMessage(new BusinessMapMessageEventArgs(Ob.Key,Ob.Value,PersistOperation.remove));
                    }
                    catch(Exception e)
                    {
                        CrmLogger.Write(e);

                        businessmap.Enqueue(Ob);
                    }
                }
            }

            Handling = false;
        }


        #endregion

        #region Persist Operation

        /// <summary>
        /// Rebuilds every stored message into the handler's queue in whatever order the query
        /// returns, since it has no ORDER BY; the MD5Hash column is not read back.
        /// </summary>
        private void LoadBusinessMessageFromPersist()
        {
            DbCommand dbCommand = _DbInstance.GetSqlStringCommand("select * from CRM_BusinessFlowMessage");

            DataSet ds = _DbInstance.ExecuteDataSet(dbCommand);

            // When the query returns no rows, the queue is left as it is; ds.Tables[0] is expected
            // to exist whenever ds is not null.
            if(ds!=null&&ds.Tables[0].Rows.Count>0)
            {
                List<BusinessObjectInfo> lst = new List<BusinessObjectInfo>();
                foreach(DataRow dr in ds.Tables[0].Rows)
                {
                    // Enum.Parse accepts the stored text as an enum name or number and throws
                    // otherwise, which fails the constructor.
                    lst.Add(new BusinessObjectInfo()
                        {
                            curOper = dr["curOper"].ToString(),
                            ObjectType = dr["ObjectType"].ToString(),
                            ObjectKey = dr["ObjectKey"].ToString(),
                            AttachInfo = dr["AttachInfo"].ToString(),
                            PersistOperation =(PersistOperation)Enum.Parse(typeof(PersistOperation),dr["PersistOperation"].ToString())
                        });
                }

                messageHandler.Ini(lst);
            }
        }

        /// <summary>
        /// Rebuilds each stored pair with the dest as Key and the source as Value, the same layout
        /// NotifyBusinessMessage queues, so DoSchedulerTask treats reloaded and new pairs alike.
        /// </summary>
        private void LoadBusinessMapMessageFromPersist()
        {
            DbCommand command = _DbInstance.GetSqlStringCommand("select * from CRM_BusinessFlowMessageMap");

            DataSet ds = _DbInstance.ExecuteDataSet(command);

            if(ds!=null&&ds.Tables[0].Rows.Count>0)
            {
                KeyValuePair<BusinessObjectInfo,BusinessObjectInfo> pair;

                foreach(DataRow dr in ds.Tables[0].Rows)
                {
                    var destinfo = new BusinessObjectInfo()
                        {
                            curOper = dr["DestcurOper"].ToString(),
                            ObjectType = dr["DestObjectType"].ToString(),
                            ObjectKey = dr["DestObjectKey"].ToString(),
                            AttachInfo = dr["DestAttachInfo"].ToString(),
                            PersistOperation = (PersistOperation)Enum.Parse(typeof(PersistOperation), dr["DestPersistOperation"].ToString())
                        };

                    pair=new KeyValuePair<BusinessObjectInfo, BusinessObjectInfo>(destinfo,new BusinessObjectInfo()
                        {
                            curOper = dr["SourcecurOper"].ToString(),
                            ObjectType = dr["SourceObjectType"].ToString(),
                            ObjectKey = dr["SourceObjectKey"].ToString(),
                            AttachInfo = dr["SourceAttachInfo"].ToString(),
                            PersistOperation = (PersistOperation)Enum.Parse(typeof(PersistOperation), dr["SourcePersistOperation"].ToString())
                        });

                    businessmap.Enqueue(pair);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// 一个key对应多个值
    /// </summary>
    /// <typeparam name="K"></typeparam>
    /// <typeparam name="V"></typeparam>
    public class Multimap<K, V> : IEnumerable<KeyValuePair<K, ICollection<V>>>
    {
        /// <summary>
        /// One list per key; the dictionary is concurrent but each list is a plain List&lt;V&gt;,
        /// so Add and Remove lock on the list itself.
        /// </summary>
        private readonly ConcurrentDictionary<K, ICollection<V>> _items = new ConcurrentDictionary<K, ICollection<V>>();

        /// <summary>
        /// Reading a missing key inserts an empty list and returns it, so lookups never return null
        /// but do create entries; TryAdd tolerates a racing insert, after which both callers get
        /// the same stored list.
        /// </summary>
        public ICollection<V> this[K key]
        {
            get
            {
                if (!_items.ContainsKey(key))
                    _items.TryAdd(key, new List<V>());

                return _items[key];
            }
        }

        public ICollection<K> Keys
        {
            get { return _items.Keys; }
        }

        public ICollection<ICollection<V>> Values
        {
            get { return _items.Values; }
        }

        /// <summary>
        /// Locks on the list object the indexer returned, so concurrent adds to one key are
        /// serialized while different keys proceed in parallel; lockTaken keeps Exit from running
        /// when Enter did not succeed.
        /// </summary>
        public void Add(K key, V value)
        {
            var lockTaken = false;
            ICollection<V> mylock = null;
            try
            {
                mylock = this[key];
                Monitor.Enter(mylock, ref lockTaken);
                this[key].Add(value);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(mylock);
            }
        }

        /// <summary>
        /// Returns false without creating an entry when the key is missing; the key itself stays
        /// even after its last value is removed.
        /// </summary>
        public bool Remove(K key, V value)
        {
            if (!_items.ContainsKey(key))
                return false;

            bool removed;
            var lockTaken = false;
            ICollection<V> mylock = null;
            try
            {
                mylock = _items[key];
                Monitor.Enter(mylock, ref lockTaken);
                removed = _items[key].Remove(value);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(mylock);
            }
            return removed;
        }

        /// <summary>
        /// Drops the key and its whole list; returns false if the key was absent.
        /// </summary>
        public bool RemoveAll(K key)
        {
            ICollection<V> collection;
            return _items.TryRemove(key, out collection);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public bool ContainsKey(K key)
        {
            return _items.ContainsKey(key);
        }

        /// <summary>
        /// Checks the key first, so unlike the indexer it never adds an entry.
        /// </summary>
        public bool ContainsValue(K key, V value)
        {
            return _items.ContainsKey(key) && _items[key].Contains(value);
        }

        /// <summary>
        /// Both enumerators yield each key with its live list, not a copy.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator<KeyValuePair<K, ICollection<V>>> IEnumerable<KeyValuePair<K, ICollection<V>>>.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

}
